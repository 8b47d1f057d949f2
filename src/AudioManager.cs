/*
 * Plays sound effects, a looping preview for the music screen, and the music of a round. Awake
 * registers the single instance, adds two AudioSources and reads each track's on/off setting from
 * PlayerPrefs. It also subscribes to GameManager's status and pause events. When a round enters
 * Gaming, PickRoundMusic chooses a track for RenderManager.CurrTheme and hands its layers to
 * SimpleTrackManager. Update then feeds GameManager.Progress to SimpleTrackManager on every frame
 * until Ending or Idle stops the music.
 */
using System;
using UnityEngine;

namespace Weltavex {
    /// <summary>
    /// Sound effects, the music screen preview, and the round music: one enabled track of the
    /// current theme, played as layers through SimpleTrackManager that rise with progress.
    /// </summary>
    public class AudioManager : MonoBehaviour {
        /// <summary>
        /// SceneBuilder.BuildAudio gets these values by parsing a theme title plus "1" or "2".
        /// Renaming a member makes that Enum.Parse throw.
        /// </summary>
        public enum MusicEnum {
            Void1,
            Void2,
            Tunnel1,
            Tunnel2,
            DeepSea1,
            DeepSea2,
            EX1,
            EX2,
            Immersion1,
            Immersion2
        }

        /// <summary>
        /// The tracks a theme offers in a round; the music screen shows the first two of each.
        /// </summary>
        [Serializable]
        public class MusicCFG {
            public GameManager.ThemeEnum unlockedTheme;
            /// <summary>
            /// PickRoundMusic looks only at the first config whose theme matches and whose array is
            /// not empty. Every entry must have a matching Music in musicArr.
            /// </summary>
            public MusicEnum[] musicArr;
        }

        [Serializable]
        public class Music {
            public string name;
            public string BBName;
            public Sprite normalIcon;
            public Sprite playIcon;
            public MusicEnum musicEnum;
            /// <summary>
            /// Layers for SimpleTrackManager, base layer first.
            /// </summary>
            public AudioClip[] tracks;
            /// <summary>
            /// Awake overwrites this default with the value saved in PlayerPrefs.
            /// </summary>
            public bool enable = true;

            public void SetEnable(bool value) {
                enable = value;
                // The key is "MusicEnable" plus the enum name, for example "MusicEnableVoid2",
                // holding 1 for on and 0 for off. Awake reads the same key.
                PlayerPrefs.SetInt("MusicEnable" + musicEnum, value ? 1 : 0);
            }
        }

        #region 公有变量
        public MusicCFG[] CFGArr;
        public Music[] musicArr;

        public AudioClip crashClip;
        public AudioClip checkpointClip;
        public AudioClip throughClip;
        public AudioClip startClip;
        public AudioClip widgetClip;
        public AudioClip bookOpenClip;
        public AudioClip bookCloseClip;
        public AudioClip pageTurnClip;
        public AudioClip buttonOnClip;
        public AudioClip buttonOffClip;

        /// <summary>
        /// Set in Awake. The static helpers all go through it, so they must not run before this
        /// component wakes.
        /// </summary>
        public static AudioManager Instance;
        /// <summary>
        /// Raised with the chosen track when a round's music is set up. If it has no subscribers,
        /// nothing is raised.
        /// </summary>
        public static Action<MusicEnum> MusicChange;
        #endregion

        #region 私有变量
        private AudioSource _seSource;
        private AudioSource _previewSource;
        /// <summary>
        /// True from the moment SimpleTrackManager receives this round's layers until
        /// StopRoundMusic runs.
        /// </summary>
        private bool _roundMusicFlag;
        /// <summary>
        /// True between PlayMusicInUI and StopMusicInUI, so PauseMusic only touches the preview
        /// while it plays.
        /// </summary>
        private bool _previewFlag;
        #endregion

        #region 公有函数
        /// <summary>
        /// A linear search that returns the first Music with this enum, or null when none has it.
        /// </summary>
        public static Music GetMusic(MusicEnum musicEnum) {
            for (int i = 0; i < Instance.musicArr.Length; i++) {
                if (Instance.musicArr[i].musicEnum == musicEnum)
                    return Instance.musicArr[i];
            }
            return null;
        }

        public static void PlayCrash() { Play(Instance.crashClip); }
        public static void PlayCheckpoint() { Play(Instance.checkpointClip); }
        public static void PlayThrough() { Play(Instance.throughClip); }
        public static void PlayStart() { Play(Instance.startClip); }
        public static void PlayWidget() { Play(Instance.widgetClip); }
        public static void PlayBookOpen() { Play(Instance.bookOpenClip); }
        public static void PlayBookClose() { Play(Instance.bookCloseClip); }
        public static void PlayPageTurn() { Play(Instance.pageTurnClip); }

        public static void PlayButtonTurn(bool on) {
            Play(on ? Instance.buttonOnClip : Instance.buttonOffClip);
        }

        /// <summary>
        /// Pauses whatever music runs (round layers or the preview), e.g. while a video ad plays.
        /// </summary>
        public static void PauseMusic(bool pause) {
            // The two checks are independent, so round layers and a running preview are both
            // paused or resumed.
            if (Instance._roundMusicFlag)
                SimpleTrackManager.Pause(pause);
            if (Instance._previewFlag) {
                if (pause) Instance._previewSource.Pause();
                else Instance._previewSource.UnPause();
            }
        }

        /// <summary>
        /// Music screen preview: loops the track's base layer.
        /// </summary>
        public static void PlayMusicInUI(MusicEnum musicEnum) {
            Music music = GetMusic(musicEnum);
            // A missing track, or one without layers, leaves the preview and its flag unchanged.
            if (music == null || music.tracks == null || music.tracks.Length == 0)
                return;
            Instance._previewSource.clip = music.tracks[0];
            Instance._previewSource.Play();
            Instance._previewFlag = true;
        }

        public static void StopMusicInUI() {
            Instance._previewSource.Stop();
            Instance._previewFlag = false;
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// PlayOneShot on the shared effects source lets effects overlap. A null clip is skipped.
        /// </summary>
        private static void Play(AudioClip clip) {
            if (clip != null)
                Instance._seSource.PlayOneShot(clip);
        }

        /// <summary>
        /// Picks at random among the enabled tracks of the current theme, or its first track when
        /// all are off.
        /// </summary>
        private Music PickRoundMusic() {
            // Only the first config for the current theme is used. If no config matches, the
            // result is null and the round has no music.
            for (int i = 0; i < CFGArr.Length; i++) {
                if (CFGArr[i].unlockedTheme != RenderManager.CurrTheme || CFGArr[i].musicArr.Length == 0)
                    continue;
                MusicEnum[] arr = CFGArr[i].musicArr;
                int enabled = 0;
                for (int j = 0; j < arr.Length; j++) {
                    if (GetMusic(arr[j]).enable) enabled++;
                }
                // If the player turned every track of the theme off, the first one still plays.
                if (enabled == 0)
                    return GetMusic(arr[0]);
                // The integer Range excludes its upper bound, so pick lies between 0 and enabled −
                // 1.
                int pick = UnityEngine.Random.Range(0, enabled);
                for (int j = 0; j < arr.Length; j++) {
                    // Because of short-circuit evaluation, pick only counts down on enabled
                    // tracks. Example: with [Void1 off, Void2 on], enabled is 1 and pick is 0.
                    // Void1 is skipped without decrementing, and Void2 then matches pick-- == 0.
                    if (GetMusic(arr[j]).enable && pick-- == 0)
                        return GetMusic(arr[j]);
                }
            }
            return null;
        }

        private void StopRoundMusic() {
            if (_roundMusicFlag) {
                SimpleTrackManager.Stop();
                _roundMusicFlag = false;
            }
        }

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status) {
            switch (status) {
                case GameManager.GameStatusEnum.Gaming: {
                    Music music = PickRoundMusic();
                    if (music != null && music.tracks != null) {
                        // This only assigns the layers; Update starts playback on the next frame
                        // while the status is Gaming.
                        SimpleTrackManager.TrackArr = music.tracks;
                        _roundMusicFlag = true;
                        if (MusicChange != null)
                            MusicChange(music.musicEnum);
                    }
                    break;
                }
                // Ending and Idle stop the round music; any other status leaves it running.
                case GameManager.GameStatusEnum.Ending:
                case GameManager.GameStatusEnum.Idle:
                    StopRoundMusic();
                    break;
            }
        }

        /// <summary>
        /// Game pauses reach only the round layers, not the music screen preview.
        /// </summary>
        private void GamePauseHandler(bool pause) {
            if (_roundMusicFlag)
                SimpleTrackManager.Pause(pause);
        }
        #endregion

        #region Unity函数
        private void Awake() {
            Instance = this;
            // Effects and preview use separate sources, so stopping or pausing the preview never
            // cuts a sound effect.
            _seSource = gameObject.AddComponent<AudioSource>();
            _previewSource = gameObject.AddComponent<AudioSource>();
            _previewSource.loop = true;
            // Every track is on unless the player turned it off.
            for (int i = 0; i < musicArr.Length; i++) {
                // The default of 1 makes tracks that were never saved count as on.
                musicArr[i].enable = PlayerPrefs.GetInt("MusicEnable" + musicArr[i].musicEnum, 1) == 1;
            }
            GameManager.GameStatusChange += GameStatusChangeHandler;
            GameManager.GamePause += GamePauseHandler;
        }

        private void Update() {
            // Layers join as the round's progress climbs; SimpleTrackManager starts them together
            // on the first call.
            if (_roundMusicFlag && GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
                SimpleTrackManager.Play(GameManager.Progress);
        }
        #endregion
    }
}
