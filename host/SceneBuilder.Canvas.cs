// The "Fly" scene's canvas: UIManager and every widget, with the fields and child paths the widget
// scripts read, and the shields wired to UIManager's handlers as the scene wires them.
using System;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;

namespace Host
{
    public static partial class SceneBuilder
    {
        /// <summary>
        /// Creates the UI camera and the canvas carrying UIManager, sets UIManager's own fields,
        /// then builds each widget under the canvas. The book, settings and Zen builders each
        /// return their full-screen shield's Image for shieldArr.
        /// </summary>
        static void BuildCanvas(PlaneController plane)
        {
            var uiCam = Obj("UICamera", null, typeof(Camera)).GetComponent<Camera>();
            // Looks at the canvas (z 0) so that it fills the 1080-pixel-high view.
            uiCam.transform.position = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, -935.3f);
            uiCam.depth = 1;
            Canvas canvas = NewCanvas("Canvas", uiCam, typeof(UIManager));
            Transform root = canvas.transform;
            var ui = canvas.GetComponent<UIManager>();
            // The Voyage label starts empty at y 480, directly on the canvas.
            ui.voyageText = Label("Voyage", root, "", 0, 480);
            ui.blurMaterial = new Material { name = "Blur" };
            ui.uiMaterial = new Material { name = "UI" };
            // Black at 60% opacity.
            ui.shieldColor = new Color(0, 0, 0, 0.6f);

            BuildMain(root, uiCam);
            BuildSkins(root, plane);
            Image bookShield = BuildBook(root, ui);
            Image settingShield = BuildSettings(root, ui);
            Image zenShield = BuildZen(root, ui);
            // The order is book, settings, Zen, matching the three builder calls above.
            ui.shieldArr = new[] { bookShield, settingShield, zenShield };
            BuildMusic(root);
            BuildSmallWidgets(root);
        }

        static void BuildMain(Transform root, Camera uiCam)
        {
            // Each widget is a 1920×1080 rect at the canvas centre, the same size as the view.
            RectTransform w = UI("MainWidget", root, 0, 0, 1920, 1080);
            Group(w, false); // opens when the game goes Idle
            var main = w.gameObject.AddComponent<MainWidget>();
            main.uiCamera = uiCam;
            // Only the Book background gets an Icon image; all four get a pressable "Button"
            // child, so a click path ends in something like MainWidget/Book/Button.
            main.bookIconBg = IconBg("Book", w, -800, 400, true);
            main.zenIconBg = IconBg("Zen", w, -297, 201, false);
            main.immersionIconBg = IconBg("Immersion", w, -403, 201, false);
            main.googleIconBg = IconBg("Google", w, 800, 400, false);
            // Settings and Music are bare rects whose pressable part is a "Button" child; they sit
            // side by side at y 197.
            main.settingsBtn = Btn("Button", UI("Settings", w, -132, 197, 80, 80));
            main.MusicBtn = Btn("Button", UI("Music", w, -206, 197, 80, 80));
            main.startBtn = Btn("Start", w, null, 0, -300, 300, 120);
            // The start button's Animator is on a child named Anim.
            Obj("Anim", main.startBtn.transform, typeof(Animator));
            // Guide is not a Button but a rect with an Animator, kept as a GameObject and started
            // inactive, so `screen` skips it and WhyNot reports it as not active.
            main.guideBtn = UI("Guide", w, -700, 400, 100, 100, typeof(Animator)).gameObject;
            main.guideBtn.SetActive(false);
            main.exceptionBtn = Btn("Exception", w, null, 850, -450, 80, 80);
            main.skinButton = Btn("Skin", w, null, 0, -450, 120, 80);
            main.pieceCountText = Label("PieceCount", w, "", -800, 330);
            // ZenFlash sits at the Zen icon's own position (-297, 201) and starts inactive.
            main.zenBtnForShow = Img("ZenFlash", w, -297, 201).rectTransform;
            main.zenBtnForShow.gameObject.SetActive(false);
            main.bookParticle = Particle("BookParticle", w);
            // BookModel has no parent, so it is not placed under the canvas.
            main.bookModel = Obj("BookModel", null).transform;
            // The two 10×10 anchors sit 900 left and right of centre.
            main.lAnchor = UI("LeftAnchor", w, -900, 0, 10, 10);
            main.rAnchor = UI("RightAnchor", w, 900, 0, 10, 10);
        }

        /// <summary>
        /// An icon background (RectTransform) holding a "Button", after an "Icon" Image if asked.
        /// </summary>
        static GameObject IconBg(string name, Transform parent, float x, float y, bool icon)
        {
            // The background carries an Image; its children are created with Icon first (if
            // asked), then Button, both centred.
            RectTransform bg = UI(name, parent, x, y, 100, 100, typeof(Image));
            if (icon) Img("Icon", bg);
            Btn("Button", bg, null, 0, 0, 100, 100);
            return bg.gameObject;
        }

        /// <summary>
        /// SkinManager's hangar screen, and its skins in a row under the plane: each with a child
        /// trigger (PlaneTrigger) and a light anchor. The third skin shows only on channel IQIYI.
        /// </summary>
        static void BuildSkins(Transform root, PlaneController plane)
        {
            RectTransform w = UI("SkinWidget", root, 0, 0, 1920, 1080);
            Group(w, false);
            var sm = w.gameObject.AddComponent<SkinManager>();
            Btn("Shield", w, null, 0, 0, 1920, 1080);
            sm.button = Btn("Buy", w, "", 0, -350, 360, 100);
            // The Buy button gets its own CanvasGroup, which WhyNot checks before `click` can
            // press it.
            sm.button.gameObject.AddComponent<CanvasGroup>();
            sm.ringR = Img("RingR", w, 200, 0);
            sm.ringL = Img("RingL", w, -200, 0);

            // The skins hang under a "Skins" child of the plane, so they move with it.
            sm.planeParent = Obj("Skins", plane.transform).transform;
            // Array order is index order: BP100 costs 0 and BP200 costs 100, with no channel, then
            // IQIYI costs 0 and is tied to that channel.
            sm.skinArr = new[] {
                Skin(sm.planeParent, "BP100", 0, null),
                Skin(sm.planeParent, "BP200", 100, null),
                Skin(sm.planeParent, "IQIYI", 0, "IQIYI") };
        }

        static SkinManager.Skin Skin(Transform parent, string name, float price, string channel)
        {
            // Builds one skin under parent: a Body renderer with a new material named after the
            // skin, a Trigger child carrying PlaneTrigger and a box, a LightAnchor, one Trail
            // particle and one Propeller. The same material object goes to the renderer and to the
            // Skin's material field.
            Transform t = Obj(name, parent).transform;
            var mat = new Material { name = name };
            Obj("Body", t, typeof(MeshRenderer)).GetComponent<MeshRenderer>().material = mat;
            GameObject trigger = Obj("Trigger", t, typeof(PlaneTrigger));
            // The box is 1.6 × 0.5 × 1.2, centred on the trigger.
            Box(trigger, Vector3.zero, new Vector3(1.6f, 0.5f, 1.2f), true);
            return new SkinManager.Skin {
                name = name, trans = t, price = price, channel = channel, material = mat, colliderGO = trigger,
                lightAnchor = Obj("LightAnchor", t).transform,
                particleArr = new[] { Particle("Trail", t) },
                propellerArr = new[] { Obj("Propeller", t).transform } };
        }

        static Image BuildBook(Transform root, UIManager ui)
        {
            RectTransform w = UI("BookWidget", root, 0, 0, 1920, 1080);
            Group(w, false);
            var book = w.gameObject.AddComponent<BookWidget>();
            // A click on the full-screen shield goes to UIManager.PostcardShieldClicked, and the
            // shield's Image is returned to BuildCanvas.
            Button shield = Btn("Shield", w, null, 0, 0, 1920, 1080);
            shield.onClick.AddListener(ui.PostcardShieldClicked);

            RectTransform bookRt = UI("Book", w, 0, 0, 900, 560);
            // The book and read mode groups start closed, like the widget itself, while the text
            // group inside the book is passed true.
            book.bookCG = Group(bookRt, false);
            book.bookBG = UI("BookBG", bookRt, 0, 0, 900, 560);
            book.border1 = Img("Border1", book.bookBG, -200, 0);
            book.border2 = Img("Border2", book.bookBG, 200, 0);
            book.textCG = Group(UI("Text", book.bookBG, 0, 0, 900, 560), true);
            // The two content labels sit 186 to the left and right of centre, and the summary sits
            // above the left one.
            book.content1Text = Label("Content1", book.textCG.transform, "", -186, -14);
            book.content2Text = Label("Content2", book.textCG.transform, "", 186, -14);
            book.summaryText = Label("Summary", book.textCG.transform, "", -186, 200);
            // Double-tapping the book (the screen's centre) opens read mode.
            GameObject tap = UI("TapArea", bookRt, 0, 0, 800, 500).gameObject;
            // The tap collider matches the 800×500 TapArea, 10 deep, on the same object.
            book.tapCollider = Box(tap, Vector3.zero, new Vector3(800, 500, 10), false);

            RectTransform marks = UI("Bookmarks", w, 480, 0, 100, 400);
            book.bookmarkCGList = new System.Collections.Generic.List<CanvasGroup>();
            string[] names = { "Void", "Tunnel", "DeepSea", "EX" };
            // Four bookmarks are stacked 100 apart at y 150, 50, -50 and -150, in the order Void,
            // Tunnel, DeepSea, EX. Each has a Button child, and its CanvasGroup goes into
            // bookmarkCGList at the same index.
            for (int i = 0; i < names.Length; i++)
            {
                RectTransform mark = UI(names[i], marks, 0, 150 - i * 100, 100, 80);
                Btn("Button", mark, null, 0, 0, 100, 80);
                book.bookmarkCGList.Add(mark.gameObject.AddComponent<CanvasGroup>());
            }
            book.videoButton = Btn("Video", w, "", 0, -350, 360, 80);
            book.guideBtn = UI("Guide", w, 0, 0, 200, 200, typeof(Animator)).gameObject;
            book.guideBtn.SetActive(false);
            book.lAnchor = UI("LeftAnchor", w, -900, 0, 10, 10);

            RectTransform read = UI("ReadMode", w, 0, 0, 1920, 1080);
            book.readModeCG = Group(read, false);
            Btn("Shield", read, null, 0, 0, 1920, 1080);
            book.readBorder1 = Img("Border1", read, -400, 0);
            book.readBorder2 = Img("Border2", read, 400, 0);
            book.readSummaryText = Label("Summary", read, "", 0, 400);
            book.readContentText = Label("Content", read, "", 0, 0);

            // The corner and border sprites are made with 64, the points with 12, and the light
            // point with 16.
            book.manCorner = NewSprite("man corner", 64);
            book.womanCorner = NewSprite("woman corner", 64);
            book.thirdBorder = NewSprite("third border", 64);
            book.point = NewSprite("point", 12);
            book.pointDark = NewSprite("point dark", 12);
            book.pointLight = NewSprite("point light", 16);
            return shield.GetComponent<Image>();
        }

        static Image BuildSettings(Transform root, UIManager ui)
        {
            RectTransform w = UI("SettingWidget", root, 0, 0, 1920, 1080);
            Group(w, false);
            var s = w.gameObject.AddComponent<SettingWidget>();
            Button shield = Btn("Shield", w, null, 0, 0, 1920, 1080);
            // A click on the settings shield calls UIManager.SettingsCGHide.
            shield.onClick.AddListener(ui.SettingsCGHide);

            // The eight language toggles share one ToggleGroup and are spaced 70 apart from y 250
            // down to -240; English starts on.
            RectTransform langs = UI("Languages", w, -500, 0, 300, 600, typeof(ToggleGroup));
            s.languages = langs.gameObject;
            var lg = langs.GetComponent<ToggleGroup>();
            s.englishToggle = Tog("English", langs, "English", lg, 0, 250);
            s.simpleToggle = Tog("SimplifiedChinese", langs, "简体中文", lg, 0, 180);
            s.traditionalToggle = Tog("TraditionalChinese", langs, "繁體中文", lg, 0, 110);
            s.portuguesBRToggle = Tog("Portuguese", langs, "Português (Brasil)", lg, 0, 40);
            s.russianToggle = Tog("Russian", langs, "Русский", lg, 0, -30);
            s.ukrainianToggle = Tog("Ukrainian", langs, "Українська", lg, 0, -100);
            s.arabicToggle = Tog("Arabic", langs, "العربية", lg, 0, -170);
            s.hungarianToggle = Tog("Hungarian", langs, "Magyar", lg, 0, -240);
            s.englishToggle.isOn = true;

            // Touch, secure touch and tilt share the Input group, and secure touch starts on;
            // Invert Y is a separate toggle with no group.
            RectTransform input = UI("Input", w, 0, 150, 300, 250, typeof(ToggleGroup));
            var ig = input.GetComponent<ToggleGroup>();
            s.touchToggle = Tog("Touch", input, "Touch", ig, 0, 80);
            s.secureTouchToggle = Tog("SecureTouch", input, "Secure touch", ig, 0, 10);
            s.gyroToggle = Tog("Gyro", input, "Tilt", ig, 0, -60);
            s.secureTouchToggle.isOn = true;
            s.yInverseToggle = Tog("YInverse", w, "Invert Y", null, 0, -50);
            // The sensitivity slider is a bare Slider with only a Label child.
            s.sensitivitySlider = UI("Sensitivity", w, 0, -130, 300, 40, typeof(Slider)).GetComponent<Slider>();
            Label("Label", s.sensitivitySlider.transform, "Sensitivity");

            // Performance and Quality share a group, and Quality starts on.
            RectTransform quality = UI("Quality", w, 400, 150, 300, 200, typeof(ToggleGroup));
            var qg = quality.GetComponent<ToggleGroup>();
            s.performanceToggle = Tog("Performance", quality, "Performance", qg, 0, 40);
            s.qualityToggle = Tog("Quality", quality, "Quality", qg, 0, -30);
            s.qualityToggle.isOn = true;

            // These four buttons use Btn's shorter form and are stacked 100 apart at x 400.
            s.colorSettingButton = Btn("ColorSetting", w, "Colours", 400, -50);
            s.restoreButton = Btn("Restore", w, "Restore purchases", 400, -150);
            s.aboutButton = Btn("About", w, "Credits", 400, -250);
            s.helpButton = Btn("Help", w, "Touch guide", 400, -350);
            s.versionText = Label("Version", w, "", 800, -480);

            // The colour panel is built inside the settings widget, so its CanvasGroup sits under
            // the settings widget's group.
            BuildColorSettings(w);
            return shield.GetComponent<Image>();
        }

        /// <summary>
        /// Colour settings, over the settings panel: close button first, the eight colour toggles,
        /// and the saturation and brightness range sliders.
        /// </summary>
        static void BuildColorSettings(Transform parent)
        {
            RectTransform w = UI("ColorSettingWidget", parent, 0, 0, 1200, 800);
            Group(w, false);
            var c = w.gameObject.AddComponent<ColorSettingWidget>();
            Btn("Close", w, null, 550, 350, 80, 80);
            Toggle[] t = new Toggle[8];
            string[] names = { "Red", "Orange", "Yellow", "Green", "Cyan", "Blue", "Purple", "White" };
            // Toggles run left to right from x -420 in steps of 120, so the last is at 420. All
            // start on, and each gets a CanvasGroup that WhyNot checks when the toggle is pressed.
            for (int i = 0; i < 8; i++)
            {
                t[i] = Tog(names[i], w, null, null, -420 + i * 120, 200);
                t[i].isOn = true;
                t[i].gameObject.AddComponent<CanvasGroup>();
            }
            // The fields take the toggles in the same order as the names array.
            c.redToggle = t[0]; c.orangeToggle = t[1]; c.yellowToggle = t[2]; c.greenToggle = t[3];
            c.cyanToggle = t[4]; c.blueToggle = t[5]; c.purpleToggle = t[6]; c.whiteToggle = t[7];
            c.saturationSlider = RangeSlider("Saturation", w, "Saturation", -20);
            c.valueSlider = RangeSlider("Brightness", w, "Brightness", -180);
        }

        /// <summary>
        /// A MinMaxSlider 400 wide: a fill with one child, two handles and a label.
        /// </summary>
        static MinMaxSlider RangeSlider(string name, Transform parent, string label, float y)
        {
            // The handles start at -200 and +200, the two ends of the 400-wide fill, and the label
            // sits at -300, left of the slider.
            RectTransform rt = UI(name, parent, 0, y, 400, 30);
            RectTransform fill = UI("Fill", rt, 0, 0, 400, 10);
            // The fill's single child, "Colors", carries an Image.
            UI("Colors", fill, 0, 0, 400, 10, typeof(Image));
            var s = rt.gameObject.AddComponent<MinMaxSlider>();
            s.fillTrans = fill;
            s.minHandle = UI("MinHandle", rt, -200, 0, 40, 40, typeof(Image), typeof(MinMaxSliderHandle)).GetComponent<MinMaxSliderHandle>();
            s.maxHandle = UI("MaxHandle", rt, 200, 0, 40, 40, typeof(Image), typeof(MinMaxSliderHandle)).GetComponent<MinMaxSliderHandle>();
            Label("Label", rt, label, -300, 0);
            return s;
        }

        static Image BuildZen(Transform root, UIManager ui)
        {
            RectTransform w = UI("ZenWidget", root, 0, 0, 1920, 1080);
            Group(w, false);
            var z = w.gameObject.AddComponent<ZenWidget>();
            Button shield = Btn("Shield", w, null, 0, 0, 1920, 1080);
            // A click on the Zen shield calls UIManager.ZenShieldClicked.
            shield.onClick.AddListener(ui.ZenShieldClicked);
            // The buy and video masks sit 200 either side of centre at y -250 and get no label, so
            // Group is passed false for them.
            z.buyMask = Mask("BuyMask", w, -200, -250);
            z.videoMask = Mask("VideoMask", w, 200, -250);
            // The WeChat and Alipay buttons and the buy hint sit in the buy mask, so they show only
            // while Zen is locked; the widget closes the two buttons for good on its first close.
            z.WXMask = Mask("WXMask", z.buyMask, 0, -130, "WeChat Pay");
            z.ZFBMask = Mask("ZFBMask", z.buyMask, 400, -130, "Alipay");
            z.pointParent = UI("Points", w, 0, 100, 400, 400);
            z.hintButton = Btn("HintButton", w, null, 800, 400, 80, 80);
            // The hint background holds one empty Text child.
            z.hintBg = UI("HintBg", w, 0, 76, 800, 200);
            Label("Text", z.hintBg, "");
            z.startBtn = Btn("Start", w, null, 0, -300, 300, 120);
            // Active but faded out until the widget unlocks it, so its Start finds the Animator.
            z.startBtn.gameObject.AddComponent<CanvasGroup>().alpha = 0;
            Obj("Anim", z.startBtn.transform, typeof(Animator));
            // BuyHint lives in the buy mask, like the two pay buttons.
            z.buyHintText = Label("BuyHint", z.buyMask, "", 200, 100);
            z.discountText = Label("Discount", w, "", 0, -190);
            z.collisionButton = Btn("Collision", w, null, -800, 400, 80, 80);
            return shield.GetComponent<Image>();
        }

        /// <summary>
        /// A purchase mask (RectTransform + CanvasGroup, faded out) with a Button holding a Text.
        /// It stays active until the widget's Start has found its button.
        /// </summary>
        static RectTransform Mask(string name, Transform parent, float x, float y, string shownLabel = null)
        {
            RectTransform m = UI(name, parent, x, y, 320, 200);
            // Group is passed true only when a label is given, which applies to the WeChat and
            // Alipay masks.
            Group(m, shownLabel != null);
            Btn("Button", m, shownLabel ?? "", 0, 0, 300, 100);
            return m;
        }

        static void BuildMusic(Transform root)
        {
            RectTransform w = UI("MusicWidget", root, 0, 0, 1920, 1080);
            Group(w, false);
            var m = w.gameObject.AddComponent<MusicWidget>();
            Btn("Close", w, null, 850, 450, 80, 80);
            m.albumBtn = Btn("Album", w, "Soundtrack", 0, -450);
            m.content = UI("Content", w, 0, 0, 1000, 600);
            // Four locked keys and four unlocked keys, paired by index with Void, Tunnel, DeepSea
            // and EX.
            m.locKeyArr = new[] { "Music/Locked", "Music/Locked", "Music/Locked", "Music/Locked" };
            m.unlockLocKeyArr = new[] { "Music/Void", "Music/Tunnel", "Music/DeepSea", "Music/EX" };
            // The rain particle, the rain mask and the music item template go under _prefabs, not
            // under the widget.
            m.rainPrefab = Particle("MusicRain", _prefabs);
            m.rainMask = Img("RainMask", _prefabs, 0, 0, 96).gameObject;

            // One theme's entry: a title and two tracks, each a play button and a name to toggle.
            RectTransform item = UI("MusicItem", _prefabs, 0, 0, 480, 240);
            // The title sits at y 90, with a thin line image 116 to each side.
            Text title = Label("Text", item, "", 0, 90);
            UI("ImageL", title.transform, -116, 2, 132, 4, typeof(Image));
            UI("ImageR", title.transform, 116, 2, 132, 4, typeof(Image));
            RectTransform cg = UI("CG", item, 0, -20, 480, 200, typeof(CanvasGroup));
            // Two tracks are built: Toggle1 at y 60 and Toggle2 at y -50.
            for (int i = 1; i <= 2; i++)
            {
                RectTransform track = UI("Toggle" + i, cg, 0, 60 - (i - 1) * 110, 480, 100);
                // The Checkmark sits inside the Border image.
                Img("Checkmark", Img("Border", track, -200, 0, 40).transform, 0, 0, 30);
                Button play = Btn("MusicBG", track, null, -100, 0, 96, 96);
                Img("NormalIcon", play.transform, 0, 0, 96);
                Img("PlayIcon", play.transform, 0, 0, 96);
                // The track's label carries both a Text and a Button.
                UI("Label", track, 100, 0, 240, 60, typeof(Text), typeof(Button));
            }
            m.itemPrefab = item;
        }

        /// <summary>
        /// The touch guide, the in-round screen, the first-launch hint, the busy overlay and the
        /// Immersion screen.
        /// </summary>
        static void BuildSmallWidgets(Transform root)
        {
            RectTransform g = UI("GuideWidget", root, 0, 0, 1920, 1080);
            Group(g, false);
            var guide = g.gameObject.AddComponent<GuideWidget>();
            guide.hintText = Label("Hint", g, "", 0, 300);
            // Keys and durations are paired by index, so both arrays have the same length:
            // "Guide/Up" goes with 6 and "Guide/Right" with 15.
            guide.touchGuideData = new GuideWidget.GuideData {
                guideStrKey = new[] { "Guide/GuideHint", "Guide/Up", "Guide/Down", "Guide/Left", "Guide/Right" },
                guideStrDuration = new float[] { 3, 6, 9, 12, 15 } };
            // The tilt guide has only the opening hint and "Guide/CannotInput", with 3 and 6.
            guide.gyroGuideData = new GuideWidget.GuideData {
                guideStrKey = new[] { "Guide/GuideHint", "Guide/CannotInput" },
                guideStrDuration = new float[] { 3, 6 } };

            RectTransform gw = UI("GameWidget", root, 0, 0, 1920, 1080);
            Group(gw, false);
            var game = gw.gameObject.AddComponent<GameWidget>();
            // The pause panel is a full-screen Image with its own closed CanvasGroup. Resume and
            // End sit inside it, while the Pause button sits outside it at the top right.
            RectTransform pause = UI("PausePanel", gw, 0, 0, 1920, 1080, typeof(Image));
            game.pausePanel = Group(pause, false);
            game.resumeBtn = Btn("Resume", pause, "Resume", 0, 0, 300, 120);
            game.endBtn = Btn("End", pause, "End", 0, -160, 300, 120);
            game.pauseBtn = Btn("Pause", gw, "II", 880, 480, 100, 100);

            RectTransform h = UI("HintWidget", root, 0, 0, 1920, 1080);
            Group(h, false);
            var hint = h.gameObject.AddComponent<HintWidget>();
            // The hint text is fixed English, set here rather than from a key.
            Label("Text", h, "Hold the phone sideways with a thumb on each side of the screen. Move both thumbs up or down to climb or dive; move them apart to roll.");
            hint.closeBtn = Btn("Close", h, "OK", 0, -300);

            // The busy overlay carries an Image on its root plus a Spinner child.
            RectTransform ind = UI("IndicatorWidget", root, 0, 0, 1920, 1080, typeof(Image));
            Group(ind, false);
            ind.gameObject.AddComponent<IndicatorWidget>();
            Img("Spinner", ind);

            RectTransform im = UI("ImmersionWidget", root, 0, 0, 1920, 1080);
            Group(im, false);
            var imm = im.gameObject.AddComponent<ImmersionWidget>();
            imm.startBtn = Btn("Start", im, null, 0, -300, 300, 120);
            // Back sits at the top left, at (-850, 450).
            imm.backBtn = Btn("Back", im, null, -850, 450, 80, 80);
        }
    }
}
