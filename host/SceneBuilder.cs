// Builds the game's two scenes in code, as Unity would load them from scene files: the objects,
// their components with the serialized fields the scripts read, and the child objects the scripts
// look up by path. Art is blank: plain sprites, materials and named silent clips.
using System;
using System.Collections.Generic;
using SWS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;
using Weltavex;
using Theme = Weltavex.GameManager.ThemeEnum;
using MusicEnum = Weltavex.AudioManager.MusicEnum;

namespace Host
{
    public static partial class SceneBuilder
    {
        /// <summary>
        /// The build's channel (--channel), which GameManager.channel holds.
        /// </summary>
        public static string Channel = "";

        /// <summary>
        /// Every canvas made by NewCanvas is appended here. Entries whose canvas has been destroyed
        /// compare equal to null and are pruned when UIRoots is called.
        /// </summary>
        static readonly List<Transform> _UIRoots = new List<Transform>();
        /// <summary>
        /// Set only by BuildFly. Prefab and the Particle calls that pass it need it set first; with
        /// a null parent, Obj leaves the object at the scene root.
        /// </summary>
        static Transform _prefabs;

        /// <summary>
        /// The canvases of the loaded scene, which `screen` shows and whose paths the player types.
        /// </summary>
        public static List<Transform> UIRoots()
        {
            // Unity's overloaded == reports destroyed objects as null, so canvases of an unloaded
            // scene drop out here. The same list instance is returned each time.
            _UIRoots.RemoveAll(t => t == null);
            return _UIRoots;
        }

        /// <summary>
        /// Engine.SceneLoader: SceneManager asks for a scene by name.
        /// </summary>
        public static void Load(string name)
        {
            // Names are compared exactly and case-sensitively. Any other name only prints a
            // message and builds nothing.
            if (name == "Fly") BuildFly();
            else if (name == "Splash") BuildSplash();
            else Engine.Print("host", "no scene named " + name);
        }

        #region Splash

        public static void BuildSplash()
        {
            // Every object of the splash scene is created between Engine.BeginLoad and
            // Engine.EndLoad.
            Engine.BeginLoad();
            Obj("KPlatformNew", null, typeof(KPlatformNew));

            Transform canvas = NewCanvas("SplashCanvas", null).transform;
            // A full 1920x1080 panel centred on the canvas, carrying an Image.
            RectTransform splash = UI("Splash", canvas, 0, 0, 1920, 1080, typeof(Image));
            // The panel starts transparent and lets taps through. Its two child groups below are
            // set up the same way.
            Group(splash, false);
            var widget = splash.gameObject.AddComponent<SplashWidget>();
            // An empty ShaderVariantCollection named "Shaders", so the widget's field is not null.
            widget.shaderCollection = new ShaderVariantCollection { name = "Shaders" };
            // Group returns the CanvasGroup on the new Logo object, so childCG is that group and
            // the title label goes under its transform.
            widget.childCG = Group(UI("Logo", splash, 0, 0, 600, 200), false);
            Label("Title", widget.childCG.transform, "WELTAVEX");
            // The advice box sits 300 units below the centre, 1400x120 in size, and its label is
            // created under it.
            widget.bbText = Group(UI("Advice", splash, 0, -300, 1400, 120), false);
            Label("Text", widget.bbText.transform, "抵制不良游戏，拒绝盗版游戏。注意自我保护，谨防受骗上当。适度游戏益脑，沉迷游戏伤身。合理安排时间，享受健康生活。");
            Engine.EndLoad();
        }

        #endregion

        #region Fly

        public static void BuildFly()
        {
            Engine.BeginLoad();
            // The holder must exist before any Prefab or Particle call below, since they parent
            // under _prefabs.
            _prefabs = Obj("Prefabs", null).transform;
            _prefabs.gameObject.SetActive(false); // prefab assets: cloned, never run themselves

            // GameManager and PathManager share one object, and only the GameManager reference is
            // kept.
            var gm = Obj("GameManager", null, typeof(GameManager), typeof(PathManager)).GetComponent<GameManager>();
            gm.version = "1.1.0";
            // The value is copied once at build time, so Channel must be set before Fly loads.
            gm.channel = Channel;
            gm.myPrefab = Prefab("MyPrefab");
            Obj("PiecesManager", null, typeof(PiecesManager));
            Obj("InputManager", null, typeof(InputManager));

            // The plane is built first because the camera rig follows its transform and
            // BuildCanvas receives its controller.
            PlaneController plane = BuildPlane();
            BuildCamera(plane.transform);
            BuildRender();
            BuildAudio();
            BuildWorld();
            BuildCanvas(plane);
            Engine.EndLoad();
        }

        /// <summary>
        /// The plane: controller and spline mover, lights, and the skins row under planeParent.
        /// </summary>
        static PlaneController BuildPlane()
        {
            var go = Obj("Plane", null, typeof(PlaneController), typeof(splineMove));
            var pc = go.GetComponent<PlaneController>();
            // The plane is moved to the controller's own startPos before any other field is
            // assigned.
            pc.transform.position = pc.startPos;
            pc.gameZSpeed = 22;
            pc.idleZSpeed = 5;
            pc.rotationSpeed = 90;
            pc.yMoveSpeed = 6;
            pc.rewindSpeedAccEase = DG.Tweening.Ease.InQuad;
            // Both burst systems are children of the inactive Prefabs holder, so they serve only
            // as templates.
            pc.burst = Particle("Burst", _prefabs);
            pc.endParticle = Particle("EndBurst", _prefabs);
            // The start and end markers sit at the scene root, at the origin, with no parent.
            pc.startPoint = Obj("StartPoint", null).transform;
            pc.endPoint = Obj("EndPoint", null).transform;

            // The lights are children of the plane, so they move with it.
            Transform lights = Obj("Lights", go.transform).transform;
            pc.planeLight1 = Obj("Light1", lights, typeof(Light)).GetComponent<Light>();
            pc.planeLight2 = Obj("Light2", lights, typeof(Light)).GetComponent<Light>();
            pc.spotLight = Obj("Spot", lights, typeof(Light)).GetComponent<Light>();
            pc.pointLight = Obj("Point", lights, typeof(Light)).GetComponent<Light>();
            return pc;
        }

        static void BuildCamera(Transform plane)
        {
            // The rig's target is the plane, and the camera is a child of the rig.
            var rig = Obj("CameraRig", null, typeof(FollowCamera)).GetComponent<FollowCamera>();
            rig.target = plane;
            var cam = Obj("Main Camera", rig.transform, typeof(Camera), typeof(FxPro), typeof(BlurBehind));
            // The MainCamera tag makes this camera the one Camera.main returns.
            cam.tag = "MainCamera";
            // The camera sits 0.6 units above and 5 units behind the rig along z, in the rig's
            // local space.
            cam.transform.localPosition = new Vector3(0, 0.6f, -5);
        }

        /// <summary>
        /// RenderManager: a render config per theme, particles by theme and by music, a background
        /// per theme, and the palette red..white.
        /// </summary>
        static void BuildRender()
        {
            var rm = Obj("RenderManager", null, typeof(RenderManager)).GetComponent<RenderManager>();
            var cfgs = new List<RenderManager.RenderCFG>();
            // Five configs with identical fog values. EX appears here, but backgroundArr and the
            // curve configs below have no EX entry.
            foreach (Theme t in new[] { Theme.Void, Theme.Tunnel, Theme.DeepSea, Theme.Immersion, Theme.EX })
                cfgs.Add(new RenderManager.RenderCFG { theme = t, normalFogStart = 10, fogColorScale = 0.75f, nearestFogEnd = 70, normalFogEnd = 190 });
            rm.CFGArr = cfgs.ToArray();

            Transform particles = Obj("Particles", null).transform;
            // The first three particle configs are chosen by theme (basedOnMusic false) and have
            // no music. The last two are chosen by music and have no theme.
            rm.particleCFGArr = new[] {
                ParticleCfg(particles, "Dust", false, new[] { Theme.Void, Theme.Tunnel }, new MusicEnum[0]),
                ParticleCfg(particles, "Bubbles", false, new[] { Theme.DeepSea }, new MusicEnum[0]),
                ParticleCfg(particles, "Ash", false, new[] { Theme.Immersion }, new MusicEnum[0]),
                ParticleCfg(particles, "Rain", true, new Theme[0], new[] { MusicEnum.EX1, MusicEnum.EX2 }),
                ParticleCfg(particles, "Fireflies", true, new Theme[0], new[] { MusicEnum.Void2, MusicEnum.DeepSea2 }),
            };

            Transform bgs = Obj("Backgrounds", null).transform;
            // The tunnel background is built by hand rather than by ThemeBg, because it needs a
            // ring prefab, a material and a ghost plane prefab.
            var tunnel = Obj("Tunnel", bgs, typeof(TunnelBackground)).GetComponent<TunnelBackground>();
            // A child named "Haze" directly under the Tunnel object.
            Obj("Haze", tunnel.transform);
            tunnel.ringPrefab = Prefab("Ring", typeof(MeshRenderer));
            tunnel.ringMaterial = new Material { name = "Ring" };
            tunnel.ghostPlanePrefab = Prefab("GhostPlane", typeof(GhostPlaneMove));
            tunnel.ghostPlaneFlag = true;
            // One background per theme except EX. The Tunnel entry reuses the TunnelBackground
            // prepared above.
            rm.backgroundArr = new[] {
                ThemeBg(bgs, "Void", "Stars", Theme.Void),
                new RenderManager.ThemeCFG { background = tunnel, theme = Theme.Tunnel },
                ThemeBg(bgs, "DeepSea", "Seabed", Theme.DeepSea),
                ThemeBg(bgs, "Immersion", "Mist", Theme.Immersion),
            };

            // Limits of each palette entry, in ColorTypeEnum order.
            float[,] limits = {
                { 1f, .2f, .2f, 1f, .35f, .3f }, { 1f, .5f, .1f, 1f, .65f, .2f }, { 1f, .9f, .2f, .95f, 1f, .4f },
                { .3f, 1f, .3f, .5f, 1f, .4f }, { .2f, 1f, 1f, .4f, .9f, 1f }, { .2f, .4f, 1f, .3f, .6f, 1f },
                { .6f, .3f, 1f, .8f, .3f, 1f }, { 1f, 1f, 1f, .9f, .92f, .95f } };
            // Each of the eight rows holds six floats. The first three are limit1's RGB and the
            // last three limit2's; row 0 gives limit1 (1, .2, .2) and limit2 (1, .35, .3). Casting
            // i relies on ColorTypeEnum values 0 to 7 following this row order.
            rm.colorDefineArr = new RenderManager.ColorDefine[8];
            for (int i = 0; i < 8; i++)
                rm.colorDefineArr[i] = new RenderManager.ColorDefine {
                    colorType = (RenderManager.ColorTypeEnum)i, enable = true,
                    limit1 = new Color(limits[i, 0], limits[i, 1], limits[i, 2]),
                    limit2 = new Color(limits[i, 3], limits[i, 4], limits[i, 5]) };

            // CurveManager and CurvedWorld_Controller share one object, and the controller is
            // fetched from it.
            var curve = Obj("CurveManager", null, typeof(CurveManager), typeof(CurvedWorld_Controller)).GetComponent<CurveManager>();
            curve.controller = curve.GetComponent<CurvedWorld_Controller>();
            // The bend per theme: Void is flat and Tunnel bends −1 in y. EX has no entry.
            curve.CFGArr = new[] {
                new CurveManager.CurveCFG { theme = Theme.Void, bendSize = new Vector3(0, 0, 0) },
                new CurveManager.CurveCFG { theme = Theme.Tunnel, bendSize = new Vector3(0, -1, 0) },
                new CurveManager.CurveCFG { theme = Theme.DeepSea, bendSize = new Vector3(0, 1.5f, 0.5f) },
                new CurveManager.CurveCFG { theme = Theme.Immersion, bendSize = new Vector3(0, 0.5f, 0) } };
        }

        static RenderManager.ParticleCFG ParticleCfg(Transform parent, string name, bool music, Theme[] themes, MusicEnum[] musics)
        {
            // Each config owns a single particle system, named after it and parented under the
            // given transform.
            return new RenderManager.ParticleCFG { particleArr = new[] { Particle(name, parent) }, basedOnMusic = music, theme = themes, music = musics };
        }

        static RenderManager.ThemeCFG ThemeBg(Transform parent, string name, string child, Theme theme)
        {
            // Creates the background object, gives it a child with the given name, and pairs it
            // with its theme.
            var bg = Obj(name, parent, typeof(Background)).GetComponent<Background>();
            Obj(child, bg.transform);
            return new RenderManager.ThemeCFG { background = bg, theme = theme };
        }

        /// <summary>
        /// AudioManager with two tracks a theme (three silent layers each) and the sound effects;
        /// SimpleTrackManager plays the round's layers.
        /// </summary>
        static void BuildAudio()
        {
            var am = Obj("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>();
            Obj("SimpleTrackManager", null, typeof(SimpleTrackManager));
            // themes, titles and the second-title array are index-aligned, so the same i describes
            // one theme in all three.
            var themes = new[] { Theme.Void, Theme.Tunnel, Theme.DeepSea, Theme.EX, Theme.Immersion };
            string[] titles = { "Void", "Tunnel", "DeepSea", "EX", "Immersion" };
            string[] bb = { "虚空", "隧道", "深海", "终章", "沉浸" };
            var cfgs = new List<AudioManager.MusicCFG>();
            var musics = new List<AudioManager.Music>();
            for (int i = 0; i < themes.Length; i++)
            {
                // Each title plus "1" or "2" must name a MusicEnum; "DeepSea" gives DeepSea1 and
                // DeepSea2. A title without such a member makes Enum.Parse throw.
                var pair = new[] { (MusicEnum)Enum.Parse(typeof(MusicEnum), titles[i] + "1"), (MusicEnum)Enum.Parse(typeof(MusicEnum), titles[i] + "2") };
                cfgs.Add(new AudioManager.MusicCFG { unlockedTheme = themes[i], musicArr = pair });
                for (int j = 0; j < 2; j++)
                {
                    // Five themes times two tracks give ten Music entries, named "Void 1" through
                    // "Immersion 2".
                    string name = titles[i] + " " + (j + 1);
                    musics.Add(new AudioManager.Music {
                        name = name, BBName = bb[i] + " " + (j + 1), musicEnum = pair[j],
                        normalIcon = NewSprite(name + " icon", 96), playIcon = NewSprite(name + " playing", 96),
                        tracks = new[] { Clip(name + " layer 1"), Clip(name + " layer 2"), Clip(name + " layer 3") } });
                }
            }
            am.CFGArr = cfgs.ToArray();
            am.musicArr = musics.ToArray();
            // Each sound effect gets its own named blank clip.
            am.crashClip = Clip("crash");
            am.checkpointClip = Clip("checkpoint");
            am.throughClip = Clip("through");
            am.startClip = Clip("start");
            am.widgetClip = Clip("widget");
            am.bookOpenClip = Clip("book open");
            am.bookCloseClip = Clip("book close");
            am.pageTurnClip = Clip("page turn");
            am.buttonOnClip = Clip("button on");
            am.buttonOffClip = Clip("button off");
        }

        /// <summary>
        /// Obstacles, story texts and the corridor's walls.
        /// </summary>
        static void BuildWorld()
        {
            // Obstacle: a 6x6 gap ("Channel") with blocks around it reaching past the corridor.
            GameObject obstacle = Prefab("Obstacle", typeof(PlaneCollision));
            // The gap is a 6x6 trigger at the obstacle's centre, one unit deep.
            Box(Obj("Channel", obstacle.transform), Vector3.zero, new Vector3(6, 6, 1), true);
            Transform blocks = Obj("Blocks", obstacle.transform).transform;
            // Top spans y 3 to 33 and Bottom spans −33 to −3. Left and Right span x −33 to −3 and
            // 3 to 33 with a height of 6 (y −3 to 3). Together the blocks close exactly around the
            // 6x6 gap and reach past the corridor's half-size of 9.
            Box(Obj("Top", blocks), new Vector3(0, 18, 0), new Vector3(60, 30, 1), false);
            Box(Obj("Bottom", blocks), new Vector3(0, -18, 0), new Vector3(60, 30, 1), false);
            Box(Obj("Left", blocks), new Vector3(-18, 0, 0), new Vector3(30, 6, 1), false);
            Box(Obj("Right", blocks), new Vector3(18, 0, 0), new Vector3(30, 6, 1), false);
            // The spawner gets the PlaneCollision of the inactive template as its prefab.
            Obj("CollisionSpawner", null, typeof(CollisionSpawner)).GetComponent<CollisionSpawner>().prefab = obstacle.GetComponent<PlaneCollision>();

            GameObject text = Prefab("FlowText", typeof(TextMeshPro), typeof(MeshRenderer), typeof(FlowTextUnderCollision));
            text.GetComponent<MeshRenderer>().material = new Material { name = "FlowText" };
            // The text's particle is another template under the inactive holder.
            text.GetComponent<FlowTextUnderCollision>().particle = Particle("FlowParticle", _prefabs);
            Obj("TextSpawner", null, typeof(TextSpawner)).GetComponent<TextSpawner>().prefab = text.GetComponent<FlowTextUnderCollision>();

            // The corridor: half-size 9 in x and y, walls long enough for any round.
            Transform walls = Obj("Walls", null).transform;
            // The layer index is looked up by the layer's name, "Wall".
            int layer = LayerMask.NameToLayer("Wall");
            const float len = 200000;
            // A wall centred at 9.5 and 1 unit thick has its inner face at 9, matching the
            // corridor half-size. Its 20-unit span covers −10 to 10, and the length reaches 100000
            // either side of z 0.
            Wall(walls, "Left", new Vector3(-9.5f, 0, 0), new Vector3(1, 20, len), layer);
            Wall(walls, "Right", new Vector3(9.5f, 0, 0), new Vector3(1, 20, len), layer);
            Wall(walls, "Top", new Vector3(0, 9.5f, 0), new Vector3(20, 1, len), layer);
            Wall(walls, "Bottom", new Vector3(0, -9.5f, 0), new Vector3(20, 1, len), layer);
        }

        static void Wall(Transform parent, string name, Vector3 pos, Vector3 size, int layer)
        {
            GameObject go = Obj(name, parent);
            go.layer = layer;
            Box(go, pos, size, false);
        }

        #endregion

        #region building blocks

        /// <summary>
        /// SetParent with worldPositionStays false keeps the new object's local transform at
        /// identity relative to the parent.
        /// </summary>
        static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A prefab asset: kept under the inactive "Prefabs" object, so only its clones run.
        /// </summary>
        static GameObject Prefab(string name, params Type[] components)
        {
            return Obj(name, _prefabs, components);
        }

        static ParticleSystem Particle(string name, Transform parent)
        {
            return Obj(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        /// <summary>
        /// Moves the object itself and adds a collider of the given size, so the collider is
        /// centred on the object's origin.
        /// </summary>
        static BoxCollider Box(GameObject go, Vector3 localPos, Vector3 size, bool trigger)
        {
            go.transform.localPosition = localPos;
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static Sprite NewSprite(string name, float size)
        {
            // A blank square sprite with only its name and rect set.
            return new Sprite { name = name, rect = new Rect(0, 0, size, size) };
        }

        static AudioClip Clip(string name)
        {
            // 44100 samples, one channel, 44100 Hz, not streamed: one second of mono audio.
            return AudioClip.Create(name, 44100, 1, 44100, false);
        }

        /// <summary>
        /// A canvas root; it sits at the screen's centre, so UI positions are screen pixels.
        /// </summary>
        static Canvas NewCanvas(string name, Camera cam, params Type[] more)
        {
            // RectTransform is listed first, so the new object gets a RectTransform and the cast
            // below succeeds.
            var types = new List<Type> { typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler) };
            types.AddRange(more);
            var go = new GameObject(name, types.ToArray());
            var rt = (RectTransform)go.transform;
            // The canvas is centred on the screen and sized to it, in pixels.
            rt.position = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
            rt.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
            var canvas = go.GetComponent<Canvas>();
            // Splash passes null here.
            canvas.worldCamera = cam;
            // Registered so that UIRoots can list this canvas.
            _UIRoots.Add(rt);
            return canvas;
        }

        static RectTransform UI(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
        {
            var types = new List<Type> { typeof(RectTransform) };
            types.AddRange(components);
            var go = new GameObject(name, types.ToArray());
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            // With default anchors, this is an offset in pixels from the parent's centre.
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        /// <summary>
        /// A CanvasGroup on the object; a hidden one is faded out and lets taps through.
        /// </summary>
        static CanvasGroup Group(Component c, bool visible)
        {
            // Reuses a CanvasGroup the object already has, so calling Group twice does not add a
            // second one.
            var cg = c.GetComponent<CanvasGroup>() ?? c.gameObject.AddComponent<CanvasGroup>();
            cg.alpha = visible ? 1 : 0;
            cg.blocksRaycasts = visible;
            return cg;
        }

        static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
        {
            // Every label is 300x60, whatever its text.
            var t = UI(name, parent, x, y, 300, 60, typeof(Text)).GetComponent<Text>();
            t.text = text;
            return t;
        }

        static Image Img(string name, Transform parent, float x = 0, float y = 0, float size = 100)
        {
            // Image objects are square, with size as both width and height.
            return UI(name, parent, x, y, size, size, typeof(Image)).GetComponent<Image>();
        }

        /// <summary>
        /// A button (Image + Button), with a child Text "Text" when a label is given.
        /// </summary>
        static Button Btn(string name, Transform parent, string label = null, float x = 0, float y = 0, float w = 200, float h = 80)
        {
            var b = UI(name, parent, x, y, w, h, typeof(Image), typeof(Button)).GetComponent<Button>();
            // With a null label the button has no Text child at all.
            if (label != null) Label("Text", b.transform, label);
            return b;
        }

        /// <summary>
        /// A toggle with a child Text "Label", in the group if one is given.
        /// </summary>
        static Toggle Tog(string name, Transform parent, string label, ToggleGroup group, float x = 0, float y = 0)
        {
            var t = UI(name, parent, x, y, 200, 50, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            if (label != null) Label("Label", t.transform, label);
            // Without a group the toggle works on its own.
            if (group != null) t.group = group;
            return t;
        }

        #endregion
    }
}
