/*
 * Layered background music with one looping AudioSource per clip. All sources start together so
 * they stay in step, and more layers become audible as a progress percent grows. Assigning
 * TrackArr rebuilds the sources as children of the single instance. The static methods forward to
 * that instance, which is set in Start, so none of them can be called before Start has run.
 */
using UnityEngine;

namespace Weltavex
{
    public class SimpleTrackManager : MonoBehaviour
    {
        #region Private Field

        private AudioSource[] _sourceArr;
        private bool _playFlag;

        #endregion
        #region Public Field

        /// <summary>
        /// Number of layers that are audible at percent 0.
        /// </summary>
        public int defaultTrack = 1;

        #endregion
        #region Static Field

        private static AudioClip[] _TrackArr;
        private static SimpleTrackManager _Instance;

        #endregion
        #region Public Method

        #region Static Method

        public static AudioClip[] TrackArr
        {
            set
            {
                _TrackArr = value;
                _Instance.Init();
            }
        }

        public static void Fade(float value, float duration)
        {
            _Instance.FadeTrack(value, duration);
        }

        public static void Pause(bool pause)
        {
            _Instance.PauseTrack(pause);
        }

        public static void Play(float percent)
        {
            _Instance.PlayTrack(percent);
        }

        public static void Stop()
        {
            _Instance.StopTrack();
        }

        #endregion

        #endregion
        #region Private Method

        private void FadeTrack(float value, float duration)
        {
        }

        private void Init()
        {
            // Clears the sources left by any earlier assignment before building the new ones.
            KTransform.DestroyChildren(transform);
            _playFlag = false;
            _sourceArr = new AudioSource[_TrackArr.Length];
            for (int i = 0; i < _TrackArr.Length; i++)
            {
                GameObject obj = new GameObject(_TrackArr[i].name);
                _sourceArr[i] = obj.AddComponent<AudioSource>();
                obj.transform.parent = transform;
                _sourceArr[i].clip = _TrackArr[i];
                _sourceArr[i].loop = true;
                // Sources start silent; PlayTrack raises the volume layer by layer.
                _sourceArr[i].volume = 0;
                _sourceArr[i].playOnAwake = false;
            }
        }

        private void PauseTrack(bool flag)
        {
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                if (flag) _sourceArr[i].Pause();
                else _sourceArr[i].UnPause();
            }
        }

        private void PlayTrack(float percent)
        {
            // Example: 5 tracks, defaultTrack 1 and percent 0.5 give floor(4 × 0.5) + 1 = 3, so
            // tracks 0 to 2 play at full volume.
            int playTrack = Mathf.FloorToInt((_sourceArr.Length - defaultTrack) * percent) + defaultTrack;
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                // Only the first call after Init or Stop starts playback, so all sources share one
                // start time. Later calls only raise volumes and never lower them.
                if (!_playFlag) _sourceArr[i].Play();
                if (i < playTrack)
                {
                    _sourceArr[i].volume = 1f;
                }
            }
            if (!_playFlag) _playFlag = true;
        }

        private void StopTrack()
        {
            for (int i = 0; i < _sourceArr.Length; i++)
            {
                _sourceArr[i].Stop();
                _sourceArr[i].volume = 0;
            }
            // Clearing the flag makes the next Play restart every source together.
            _playFlag = false;
        }

        #endregion
        #region Unity Lifecycle

        private void Start()
        {
            _Instance = this;
        }
        #endregion
    }
}
