/*
 * Floating piece text that fades in as the camera nears it along z, holds itself just in front of
 * the camera for a moment, and can then "flow" away one character at a time behind a particle
 * sweep. Update measures the z gap to the camera each frame and derives the text's alpha from that
 * gap and from how closely its rotation matches PlaneController's. On the first frame the text
 * reaches the camera, Update unlocks the shown piece and schedules Flow, whose timer calls
 * UpdateText repeatedly. ChangeWords needs OnEnable to have run first, because OnEnable caches the
 * TextMeshPro it writes to.
 */
using Weltavex;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using TimerManager = Weltavex.WTimerManager;
using DG.Tweening;
using GameDataEditor;
using I2.Loc;

namespace Weltavex
{
    public class FlowTextUnderCollision : MonoBehaviour
    {
        #region Public Property

        public ParticleSystem particle;
        /// <summary>
        /// When true, reaching the camera holds the text for 5 s and starts the flow effect after 1
        /// s. When false, it holds for only 1 s and fades out as it passes the camera.
        /// </summary>
        public bool flowFlag = true;

        #endregion
        #region Private Property

        private Material _material;
        private TextMeshPro _TMPRO;
        /// <summary>
        /// _stayFlag and _stayTS mark the moment the text first reached the camera; _stayDuration
        /// is how long it stays pinned from then.
        /// </summary>
        private bool _stayFlag;
        private float _stayTS;
        /// <summary>
        /// Absolute quaternion dot of PlaneController's rotation and this text's rotation, 1 when
        /// they match. It is refreshed only while the text is still ahead, so it stays frozen while
        /// the text is pinned.
        /// </summary>
        private float _dot;
        private float _stayDuration;
        private ParticleSystem _instance;
        private Color _color = Color.white;
        private string _pieceKey;

        #endregion
        #region Public Method

        public void ChangeWords(string text)
        {
            _TMPRO.text = text;
        }

        /// <summary>
        /// Shows the piece's summary in the current language and remembers its key, so passing
        /// the text in a round can unlock the piece.
        /// </summary>
        public void ChangeWords(GDEPieceData data)
        {
            // Null data clears the key, so a later pass unlocks nothing, and the current text is
            // left as it is.
            _pieceKey = data == null ? null : data.Key;
            if (data == null) return;
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "zh-CN": ChangeWords(data.ChineseSummary); break;
                case "zh-TW": ChangeWords(data.TraditionalSummary); break;
                case "pt-BR": ChangeWords(data.ptBRSummary); break;
                case "ru": ChangeWords(data.ruSummary); break;
                case "uk": ChangeWords(data.ukSummary); break;
                // Arabic text goes through ApplyRTLfix before display.
                case "ar": ChangeWords(LocalizationManager.ApplyRTLfix(data.AbSummary)); break;
                case "hu": ChangeWords(data.HuSummary); break;
                // Any language code not listed above falls back to the English summary.
                default: ChangeWords(data.EnglishSummary); break;
            }
        }

        #endregion
        #region Private Method

        private void Flow(WSimpleBundle bundle)
        {
            // The flow runs only when the text faces roughly the same way as the plane (|dot|
            // above 0.5), using _dot as it was last measured before the pin.
            if (_dot > 0.5f)
            {
                int length = _TMPRO.text.Length;
                Vector3 pos = new Vector3(1.5f, 0, 0);
                if (_instance == null)
                {
                    // The particle instance is spawned once, parented to this text, and later
                    // flows reuse it by moving it back to local x 1.5.
                    _instance = KPool.Spawn<ParticleSystem>(particle, pos, Quaternion.identity, transform);
                }
                else
                {
                    _instance.transform.localPosition = pos;
                }
                _instance.Play();
                _instance.transform.DOLocalMoveX(-1.5f, 1f);
                // Each UpdateText call drops one trailing character. The delay of 0.3 / length
                // spreads them out, so 10 characters give 0.03 s, and length is passed as the last
                // argument.
                TimerManager.AddTimer(0.3f / length, UpdateText, this, false, length);
            }
        }

        private void UpdateText(WSimpleBundle bundle)
        {
            _TMPRO.text = _TMPRO.text.Remove(_TMPRO.text.Length - 1, 1);
        }

        #endregion
        #region Unity Lifecycle

        private void OnEnable()
        {
            _TMPRO = GetComponent<TextMeshPro>();
            // Resets the local position, which undoes the z pinning done in Update.
            transform.localPosition = Vector3.zero;
        }

        private void Start()
        {
            _material = GetComponent<MeshRenderer>().material;
        }

        private void Update()
        {
            // Gap between this text and a plane 4 units in front of the camera. The text is
            // handled only while that gap lies between -10 and 100.
            float distance = transform.position.z - Camera.main.transform.position.z - 4f;
            if (distance < 100f && distance > -10f)
            {
                float d = 1f;
                if (distance > 0f)
                {
                    // While approaching, alpha rises as the gap closes: gap 10 gives d 0.5. A gap
                    // of 20 or more gives d of 0 or less, which Lerp clamps to alpha 0.
                    d = 1f - distance * 0.05f;
                    _stayFlag = false;
                    _dot = Mathf.Abs(Quaternion.Dot(PlaneController.Instance.transform.rotation, transform.rotation));
                }
                else
                {
                    // Without flow the text fades as it passes the camera: gap -1 gives d 0.6, and
                    // gap -2.5 or less gives 0.
                    if (!flowFlag) d = 1f + distance * 0.4f;
                    if (!_stayFlag)
                    {
                        _stayFlag = true;
                        _stayTS = Time.time;
                        // Only Normal and Immersion rounds hand out locked pieces; Zen and About
                        // texts never unlock.
                        if (_pieceKey != null && GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming
                            && (GameManager.CurrGameType == GameManager.GameTypeEnum.Normal || GameManager.CurrGameType == GameManager.GameTypeEnum.Immersion))
                        {
                            PiecesManager.UnlockPiece(_pieceKey, false);
                        }
                        if (flowFlag)
                        {
                            _stayDuration = 5f;
                            TimerManager.AddTimer(1f, Flow, this, false);
                        }
                        else
                        {
                            _stayDuration = 1f;
                        }
                    }
                    if (_stayFlag && Time.time - _stayTS < _stayDuration)
                    {
                        // Pins the text 3.9 units ahead of the camera, a gap of -0.1, so it stays
                        // in this branch. With flowFlag off, that gap gives d 0.96.
                        transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z + 3.9f);
                    }
                }
                float alpha = Mathf.Lerp(0f, 1f, d);
                // Rotations far from aligned (|dot| below 0.2) hide the text completely instead of
                // showing it faintly.
                if (_dot < 0.2f) _dot = 0f;
                alpha *= _dot;
                _color.a = alpha;
                _material.SetColor("_FaceColor", _color);
            }
        }

        #endregion
    }
}
