/*
 * Spawns pooled text objects ahead of the plane on the Z axis, fills them with piece data chosen
 * by game mode, and despawns those the plane has passed. In About mode it also spawns on its own
 * at fixed Z spacing until every About piece is used, then ends the game after a delay; other
 * modes spawn through the static SpawnText. Checks run every 30 frames while gaming, and entering
 * Idle clears all spawned text, saves pieces if any were handed out, and resets the About
 * progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;

namespace Weltavex {
    public class TextSpawner : MonoBehaviour {

        public FlowTextUnderCollision prefab;
        /// <summary>
        /// In About mode, the Z distance between spawns and also how far ahead of the plane each
        /// one appears.
        /// </summary>
        public float spawnZDistanceForAbout = 100f;
        public float aboutEndDelay = 12f;

        List<FlowTextUnderCollision> _spawnList = new List<FlowTextUnderCollision>();
        float _planeZ;
        /// <summary>
        /// Plane Z at the last About spawn; Reset sets it to -spawnZDistanceForAbout so the first
        /// spawn happens once the plane passes z = 0.
        /// </summary>
        float _aboutSpawnZIndex;
        int _aboutPieceIndex;
        WTimerManager.Timer _aboutEndTimer;
        bool _prespawnFlag;

        /// <summary>
        /// Shader property IDs filled in Start, for other code to use.
        /// </summary>
        public static int DilateHash;
        public static int UnderlayHash;

        /// <summary>
        /// Set when the handed-out locked piece is the last piece key; cleared on Ending.
        /// </summary>
        public static bool GameEndFlag;

        static TextSpawner _Instance;
        /// <summary>
        /// Set when a normal-mode text takes a piece, so the next Idle reset saves PiecesManager.
        /// </summary>
        static bool _SpawnTextFlag;

        /// <summary>
        /// Text more than 10 units behind the plane is returned to the pool; i-- keeps the loop on
        /// the element that shifted into the removed slot.
        /// </summary>
        void DespawnCheck() {
            for (int i = 0; i < _spawnList.Count; i++) {
                Transform mytr = _spawnList[i].transform;
                if (_planeZ > mytr.position.z + 10) {
                    KPool.Despawn(_spawnList[i]);
                    _spawnList.Remove(_spawnList[i]);
                    i--;
                }
            }
        }

        /// <summary>
        /// With init false, the text is spawned without words being assigned.
        /// </summary>
        void SpawnTextInner(float z, bool init = true) {
            FlowTextUnderCollision obj = KPool.Spawn(prefab, new Vector3(0, 0, z), Quaternion.identity);
            if (init) TextInit(obj);
            _spawnList.Add(obj);
        }

        void AboutTextSpawnCheck() {
            // With spacing 100, last spawn at 0 and the plane at 105, text spawns at 205 and the
            // index becomes 105. Once all About pieces are used, the null check allows only one
            // end timer.
            if (_planeZ > _aboutSpawnZIndex + spawnZDistanceForAbout) {
                if (_aboutPieceIndex < PiecesManager.AboutPieceCount) {
                    SpawnTextInner(_planeZ + spawnZDistanceForAbout);
                    _aboutSpawnZIndex = _planeZ;
                } else {
                    if (_aboutEndTimer == null) {
                        _aboutEndTimer = WTimerManager.AddTimer(aboutEndDelay, AboutEndCallback, this);
                    }
                }
            }
        }

        void AboutEndCallback(WSimpleBundle bundle) {
            // Tests PiecesManager's own end flag, not this class's GameEndFlag.
            if (PiecesManager.GameEndFlag) {
                KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Curtain);
            }
            GameManager.End("About");
        }

        void Awake() {
            GameManager.GameStatusChange += GameStatusChangeHandler;
            _Instance = this;
        }

        void Start() {
            DilateHash = Shader.PropertyToID("_FaceDilate");
            UnderlayHash = Shader.PropertyToID("_UnderlayDilate");
        }

        void Update() {
            // A single text is spawned once at z = -100 without words, before any game checks.
            if (!_prespawnFlag) {
                SpawnTextInner(-100, false);
                _prespawnFlag = true;
            }
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming) {
                _planeZ = PlaneController.Instance.transform.position.z;
                // Despawn and About checks run only every 30th frame, and only while gaming.
                if (Time.frameCount % 30 == 0) {
                    DespawnCheck();
                    if (GameManager.CurrGameType == GameManager.GameTypeEnum.About) {
                        AboutTextSpawnCheck();
                    }
                }
            }
        }
        void GameStatusChangeHandler(GameManager.GameStatusEnum status) {
            switch (status) {
                case GameManager.GameStatusEnum.Idle:
                    Reset();
                    break;
                case GameManager.GameStatusEnum.Ending:
                    GameEndFlag = false;
                    break;
                default:
                    break;
            }
        }

        void Reset() {
            // Every spawned text goes back to the pool, whatever its position.
            for (int i = 0; i < _spawnList.Count; i++) {
                KPool.Despawn(_spawnList[i]);
            }
            _spawnList.Clear();
            _aboutSpawnZIndex = -spawnZDistanceForAbout;
            if (_SpawnTextFlag) {
                PiecesManager.Save();
            }
            _SpawnTextFlag = false;
            _aboutEndTimer = null;
            _aboutPieceIndex = 0;
        }

        /// <summary>
        /// Normal, TouchGuide and Immersion take the next locked piece and fall back to an unlocked
        /// one; Zen uses only unlocked pieces; About takes pieces in order. Any other game type
        /// passes null to ChangeWords.
        /// </summary>
        void TextInit(FlowTextUnderCollision text) {
            GDEPieceData data = null;
            switch (GameManager.CurrGameType) {
                case GameManager.GameTypeEnum.Normal:
                case GameManager.GameTypeEnum.TouchGuide:
                case GameManager.GameTypeEnum.Immersion:
                    _SpawnTextFlag = true;
                    data = PiecesManager.GetLocked();
                    if (data == null) {
                        data = PiecesManager.GetUnlocked();
                    } else if (data.Key.Equals(PiecesManager.LastPieceKey)) {
                        GameEndFlag = true;
                    }
                    break;
                case GameManager.GameTypeEnum.Zen:
                    data = PiecesManager.GetUnlocked();
                    break;
                case GameManager.GameTypeEnum.About:
                    data = PiecesManager.GetAbout(_aboutPieceIndex);
                    _aboutPieceIndex++;
                    break;
            }
            text.ChangeWords(data);
        }

        public static void SpawnText(float z) {
            _Instance.SpawnTextInner(z);
        }
    }
}
