/*
 * Runs the plane selection screen: every skin visible in the current channel is laid out along X
 * under planeParent, swipes slide planeParent to preview one, and the button either equips it or
 * unlocks it, by spending distance or through a VIP purchase. Init, called from Start, restores
 * the saved skin from PlayerPrefs and sets _Instance, which all the static members dereference.
 * OpenInner and CloseInner pair up a swipe recognizer and toggle the canvas and the shader wave
 * flag. After each swipe tween, Refresh rebuilds the button label, and the click listener is
 * attached only when the button's fade-in completes; ChangeSkin removes it again. The class also
 * swaps skin textures for unlocked pieces, spins propellers and recolours particles.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex {

    public class SkinManager : MonoBehaviour {

        /// <summary>
        /// Per-skin settings serialized in the inspector; unlockFlag is overwritten from
        /// PlayerPrefs in Init and set by UnlockSkin.
        /// </summary>
        [Serializable]
        public class Skin {
            public string name;
            public Transform trans;
            public Transform lightAnchor;
            public ParticleSystem[] particleArr;
            public Transform[] propellerArr;
            public Texture texture;
            public Texture changeTexture;
            /// <summary>
            /// Converted to a string and checked with PiecesManager; when that piece is unlocked
            /// and changeTexture is set, changeTexture replaces texture.
            /// </summary>
            public int changePieceKey;
            /// <summary>
            /// Empty or whitespace means the skin is shown in every channel; otherwise it is shown
            /// only when it equals GameManager.Instance.channel. One specific value also makes the
            /// skin member-only, unlocked through the VIP purchase flow instead of by price.
            /// </summary>
            public string channel;
            /// <summary>
            /// Compared against GameManager.Voyage and deducted from it on purchase.
            /// </summary>
            public float price;
            public float XRotLimit = 5f; // 控制幅度
            public float YRotLimit = 5f;
            public float XRotSpeed = 0.05f; // 变化速率，建议恒定
            public float YRotSpeed = 0.05f;
            public float XMoveFactor = 0.1f;
            public float XMoveLerpFactor = 0.03f;

            public bool unlockFlag;
            public Material material;
            /// <summary>
            /// ChangeSkin deactivates the previous skin's object and activates the newly equipped
            /// one's.
            /// </summary>
            public GameObject colliderGO;
        }

        /// <summary>
        /// Assigned in Init from Start; static accessors used before that throw a
        /// NullReferenceException.
        /// </summary>
        static SkinManager _Instance;

        public Skin[] skinArr;
        public Transform planeParent;
        public float planeDistance = 15f;

        public Button button;
        public Image ringR;
        public Image ringL;
        public float ringStartX = 200f;
        public float ringEndX = 100f;
        public float ringScale = 1.3f;
        public float ringDuration = 3f;

        /// <summary>
        /// Index into skinArr of the equipped skin, not of the previewed one.
        /// </summary>
        public int _currSkinIndex;
        /// <summary>
        /// skinArr indices that passed the channel filter, in skinArr order; swiping walks this
        /// list.
        /// </summary>
        List<int> _selectableSkinArr = new List<int>();
        /// <summary>
        /// Position inside _selectableSkinArr of the previewed skin, so
        /// skinArr[_selectableSkinArr[this]] is the preview.
        /// </summary>
        public int _currSelectableSkinIndex;
        public Skin _currSelectableSkin;

        int _waveHash;
        int _textureHash;
        CanvasGroup _cg;
        Text _buttonLabel;
        CanvasGroup _buttonCG;
        WSwipeRecognizer<WSwipeData> _swipeRec;

        public static Skin CurrSkin {
            get {
                return _Instance.skinArr[_Instance._currSkinIndex];
            }
        }

        public static Transform PlaneParent {
            get {
                return _Instance.planeParent;
            }
        }

        void Init() {
            _Instance = this;
            GameManager.GameStatusChange += GameStatusChangeHandler;
            _cg = GetComponent<CanvasGroup>();
            _waveHash = Shader.PropertyToID("_WaveToggle");
            _textureHash = Shader.PropertyToID("_Texture");
            _buttonLabel = button.GetComponentInChildren<Text>();
            _buttonCG = button.GetComponent<CanvasGroup>();
            _buttonCG.DOFade(0f, 0f);

            transform.Find("Shield").GetComponent<Button>().onClick.AddListener(ShieldClicked);
            string flagName = PlayerPrefs.GetString("SelectedSkin", "BP100");
            // Skin 0 is written to PlayerPrefs as unlocked before the loop reads the flags back,
            // so it always loads as unlocked.
            UnlockSkin(skinArr[0]);
            for (int i = 0; i < skinArr.Length; i++) {
                if (flagName == skinArr[i].name) {
                    _currSkinIndex = i;
                    skinArr[i].trans.GetComponentInChildren<PlaneTrigger>().gameObject.SetActive(true);
                } else {
                    skinArr[i].trans.GetComponentInChildren<PlaneTrigger>().gameObject.SetActive(false);
                }
                // A missing key defaults to 0, so skins never bought load as locked.
                skinArr[i].unlockFlag = PlayerPrefs.GetInt(skinArr[i].name, 0) == 1;
                if (KUtils.IsNullOrWhiteSpace(skinArr[i].channel) || skinArr[i].channel == GameManager.Instance.channel) {
                    skinArr[i].trans.gameObject.SetActive(true);
                    // Position uses the skinArr index, so hidden skins leave gaps; with
                    // planeDistance 15, skin 3 sits at x = 45 even if skin 2 is hidden.
                    skinArr[i].trans.localPosition = Vector3.right * planeDistance * i; // X轴向右靠
                    _selectableSkinArr.Add(i);
                } else {
                    skinArr[i].trans.gameObject.SetActive(false);
                }

            }
            _currSelectableSkinIndex = _selectableSkinArr.IndexOf(_currSkinIndex);
            // Offsetting the parent by the negative of the equipped skin's position centres it;
            // equipped skin 3 gives planeParent x = -45.
            planeParent.localPosition = -skinArr[_currSkinIndex].trans.localPosition;
            SetParticle(true);
        }

        /// <summary>
        /// Spins every propeller of every skin, shown or not, about its local Z; inside FixedUpdate
        /// Time.deltaTime is the fixed step, so this is 3700 degrees per second.
        /// </summary>
        void FixedUpdate() {
            for (int i = 0; i < skinArr.Length; i++) {
                if (skinArr[i].propellerArr != null && skinArr[i].propellerArr.Length > 0) {
                    for (int j = 0; j < skinArr[i].propellerArr.Length; j++) {
                        skinArr[i].propellerArr[j].Rotate(Vector3.forward, 3700 * Time.deltaTime);
                    }
                }
            }
        }

        /// <summary>
        /// Drops any unconfirmed preview by snapping back to the equipped skin, and removes the
        /// recognizer that OpenInner registered.
        /// </summary>
        void CloseInner() {
            _cg.DOFade(0f, 0.5f);
            _cg.blocksRaycasts = false;
            _buttonCG.DOFade(0f, 0f);
            AudioManager.PlayWidget();
            WInputController.RemoveRecognizer(_swipeRec);
            planeParent.localPosition = -skinArr[_currSkinIndex].trans.localPosition;
            SetWave(true);
        }

        void OpenInner() {
            _cg.DOFade(1f, 0.5f);
            _cg.blocksRaycasts = true;
            // A new recognizer is registered on every open, so each open must be matched by
            // CloseInner.
            _swipeRec = WSwipeRecognizer<WSwipeData>.Register(SwipeCallback);
            AudioManager.PlayWidget();
            // Resyncs the preview to the equipped skin before Refresh reads it.
            _currSelectableSkinIndex = _selectableSkinArr.IndexOf(_currSkinIndex);
            Refresh();
            PlayRing();
            SetWave(false);
        }

        /// <summary>
        /// Re-evaluated for every skin on each call, so a skin falls back to its base texture
        /// whenever its piece is not unlocked.
        /// </summary>
        void CheckSkinTextureInner() {
            for (int i = 0; i < skinArr.Length; i++) {
                if (skinArr[i].changeTexture != null && PiecesManager.IsPieceUnlocked(skinArr[i].changePieceKey.ToString())) {
                    skinArr[i].material.SetTexture(_textureHash, skinArr[i].changeTexture);
                } else {
                    skinArr[i].material.SetTexture(_textureHash, skinArr[i].texture);
                }
            }
        }

        /// <summary>
        /// Waves are on while idle and off while gaming; other statuses leave the flag unchanged.
        /// </summary>
        void GameStatusChangeHandler(GameManager.GameStatusEnum status) {
            switch (status) {
                case GameManager.GameStatusEnum.Idle:
                    SetWave(true);
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    SetWave(false);
                    break;
                default:
                    break;
            }
        }

        void PlayRing() {
            // The two rings mirror each other: +1 moves the right one on positive X, -1 the left
            // one on negative X.
            PlayRing(ringR, 1);
            PlayRing(ringL, -1);
        }
        /// <summary>
        /// One cycle fades alpha 0 to 1 over half of ringDuration and back to 0 over the other
        /// half, while X moves from ±ringStartX to ±ringEndX; the move's completion restarts the
        /// cycle, so it loops. DOKill first stops an earlier loop from stacking when OpenInner
        /// plays it again.
        /// </summary>
        void PlayRing(Image ring, float flag) {
            ring.DOKill();
            ring.color = new Color(1, 1, 1, 0);
            ring.DOFade(1, ringDuration * 0.5f).OnComplete(() => ring.DOFade(0, ringDuration * 0.5f));
            ring.rectTransform.DOKill();
            ring.rectTransform.anchoredPosition = new Vector2(ringStartX * flag, 0);
            ring.rectTransform.DOAnchorPosX(ringEndX * flag, ringDuration).OnComplete(() => PlayRing(ring, flag));
        }

        /// <summary>
        /// Code 0 is success: in the editor or when the data parses, the VIP flag is set and the
        /// previewed skin is unlocked and equipped. If parsing fails with non-null data, the
        /// purchase is retried with this same callback. Any other code except 13579 shows a failure
        /// toast with the code appended.
        /// </summary>
        void IQIYIPurchaseVIPCB(int code, object obj) {
            IndicatorWidget.Instance.Close();
            if (code == 0) {
                if (Application.isEditor || KPlatformNew.IQIYIVIPDataParse(obj)) {
                    KPlatformNew.IQIYIVIPFlag = true;
                    UnlockSkin(_currSelectableSkin);
                    ChangeSkin();
                } else if (obj != null) {
                    KPlatformNew.IQIYIPurchasedFlag = false;
                    KPlatformNew.PurchaseVIP(IQIYIPurchaseVIPCB);
                }
            } else if (code != 13579) {
                KPlatformNew.Toast(I2.Loc.ScriptLocalizationHelper.BuyFailHint + code);
            }
        }

        /// <summary>
        /// Label choice: unlocked shows the drive text; member-only shows a fixed label; otherwise
        /// price, a distance unit chosen by language, and the buy text. With price 500 and Voyage
        /// 320, the label turns gray.
        /// </summary>
        void Refresh() {
            SetParticle(true);
            _currSelectableSkin = skinArr[_selectableSkinArr[_currSelectableSkinIndex]];
            string str = null;
            _buttonLabel.color = Color.white;
            if (_currSelectableSkin.unlockFlag) {
                str = I2.Loc.ScriptLocalizationHelper.Drive;
            } else if (_currSelectableSkin.channel == "IQIYI") {
                str = "会 员 专 属";
            } else {
                if (I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-CN") {
                    str = _currSelectableSkin.price + " 公 里 " + I2.Loc.ScriptLocalizationHelper.Zen.Buy;
                } else {
                    str = _currSelectableSkin.price + " KM " + I2.Loc.ScriptLocalizationHelper.Zen.Buy;
                }
                if (GameManager.Voyage >= _currSelectableSkin.price) {
                    _buttonLabel.color = Color.white;
                } else {
                    _buttonLabel.color = Color.gray;
                }
            }
            _buttonLabel.text = str;
            _buttonCG.DOKill();
            // Reference comparison: the button fades in only when the preview is not the equipped
            // skin, and the listener is attached when that fade finishes.
            if (_currSelectableSkin != skinArr[_currSkinIndex]) {
                _buttonCG.DOFade(1f, 0.5f).OnComplete(ButtonRefreshCompleteCB);
            }
        }

        void ButtonRefreshCompleteCB() {
            button.onClick.AddListener(ButtonClicked);
        }

        /// <summary>
        /// Member-only skins are equipped at once if the VIP flag is already set, otherwise the
        /// purchase starts; priced skins are bought only when Voyage covers the price.
        /// </summary>
        void ButtonClicked() {
            if (!_currSelectableSkin.unlockFlag) {
                if (_currSelectableSkin.channel == "IQIYI") {
                    AudioManager.PlayButtonTurn(true);
                    if (KPlatformNew.IQIYIVIPFlag) {
                        UnlockSkin(_currSelectableSkin);
                        ChangeSkin();
                    } else {
                        KPlatformNew.PurchaseVIP(IQIYIPurchaseVIPCB);
                    }
                } else {
                    if (GameManager.Voyage >= _currSelectableSkin.price) {
                        // The new balance is written to PlayerPrefs right away, before the unlock
                        // and equip.
                        GameManager.Voyage -= _currSelectableSkin.price;
                        PlayerPrefs.SetFloat("Voyage", GameManager.Voyage);
                        UnlockSkin(_currSelectableSkin);
                        AudioManager.PlayButtonTurn(true);
                        ChangeSkin();
                    } else {
                        AudioManager.PlayButtonTurn(false);
                    }
                }
            } else {
                ChangeSkin();
                AudioManager.PlayButtonTurn(true);
            }
        }

        /// <summary>
        /// The old collider is switched off before _currSkinIndex moves to the preview; removing
        /// the listeners stops further clicks until the next Refresh fade completes.
        /// </summary>
        void ChangeSkin() {
            skinArr[_currSkinIndex].colliderGO.SetActive(false);
            _currSkinIndex = _selectableSkinArr[_currSelectableSkinIndex];
            PlayerPrefs.SetString("SelectedSkin", _currSelectableSkin.name);
            _currSelectableSkin.colliderGO.SetActive(true);
            _buttonCG.DOFade(0f, 0.5f);
            button.onClick.RemoveAllListeners();
        }

        void UnlockSkin(Skin skin) {
            // The flag is kept in memory and in PlayerPrefs under the skin's name, which Init
            // reads back.
            skin.unlockFlag = true;
            // unlock
            PlayerPrefs.SetInt(skin.name, 1);
        }

        /// <summary>
        /// Plays or stops every particle system of every skin, not only the equipped one.
        /// </summary>
        void SetParticle(bool flag) {
            for (int i = 0; i < skinArr.Length; i++) {
                if (skinArr[i].particleArr != null && skinArr[i].particleArr.Length > 0) {
                    for (int j = 0; j < skinArr[i].particleArr.Length; j++) {
                        if (flag) skinArr[i].particleArr[j].Play();
                        else skinArr[i].particleArr[j].Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Sets startColor on every particle system of every skin.
        /// </summary>
        void SetParticleInner(Color color) {
            for (int i = 0; i < skinArr.Length; i++) {
                if (skinArr[i].particleArr != null && skinArr[i].particleArr.Length > 0) {
                    for (int j = 0; j < skinArr[i].particleArr.Length; j++) {
                        skinArr[i].particleArr[j].startColor = color;
                    }
                }
            }
        }

        /// <summary>
        /// Writes 1 or 0 to the wave property on each skin's own material.
        /// </summary>
        void SetWave(bool flag) {
            for (int i = 0; i < skinArr.Length; i++) {
                skinArr[i].material.SetFloat(_waveHash, flag ? 1 : 0);
            }
        }

        public static void Open() {
            _Instance.OpenInner();
        }
        public static void CheckSkinTexture() {
            _Instance.CheckSkinTextureInner();
        }

        void Start() {
            Init();
        }

        /// <summary>
        /// Returns to the main widget; CloseInner resets the preview and unregisters swiping.
        /// </summary>
        void ShieldClicked() {
            UIManager.CurrWidget = UIManager.WidgetEnum.main;
            CloseInner();
            MainWidget.Instance.Open();
        }

        void Swipe(int step) {
            // Wraps at both ends: with four selectable skins, index 0 with step -1 gives 3, and
            // index 3 with step +1 gives 0.
            if (step == -1 && _currSelectableSkinIndex == 0) {
                if (_currSelectableSkinIndex == 0) {
                    _currSelectableSkinIndex = _selectableSkinArr.Count - 1;
                }
            } else if (step == 1 && _currSelectableSkinIndex == _selectableSkinArr.Count - 1) {
                _currSelectableSkinIndex = 0;
            } else {
                _currSelectableSkinIndex += step;
            }
            // The button is hidden and disabled while moving; DOKill on planeParent retargets a
            // slide that is still running, and Refresh only runs when the final slide completes.
            _buttonCG.DOKill();
            _buttonCG.DOFade(0f, 0.5f);
            button.onClick.RemoveAllListeners();
            planeParent.DOKill();
            planeParent.DOLocalMoveX(-skinArr[_selectableSkinArr[_currSelectableSkinIndex]].trans.localPosition.x, 1f).OnComplete(Refresh);
        }

        void SwipeCallback(WSwipeData data) {
            // A left swipe moves to the next skin, a right swipe to the previous one.
            if (data.direction4 == WInputController.Direction4Enum.LEFT) {
                Swipe(1);
            } else if (data.direction4 == WInputController.Direction4Enum.RIGHT) {
                Swipe(-1);
            }
        }
        public static void SetSkinParticle(Color color) {
            _Instance.SetParticleInner(color);
        }
    }
}
