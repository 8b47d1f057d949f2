// The player's commands (see shared/HOST.md): each one acts as the device's input would, then at
// least one frame runs. `screen` prints what the player sees and can press.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Weltavex;

namespace Host
{
    /// <summary>
    /// Turns each typed command into simulated touches, keys, tilt or direct calls on UI controls,
    /// and prints the scene for `screen`. Commands that run their own frames (wait, swipe, tap,
    /// doubletap) return straight from Run; every other command that reaches the end of Run gets
    /// one frame afterwards.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// A finger on the screen as the host feeds it to Input.touches.
        /// </summary>
        class Finger
        {
            /// <summary>
            /// The lowest id not held by another finger when it went down; it is reused once that
            /// finger is lifted.
            /// </summary>
            public int id;
            public Vector2 pos;
            public Vector2 delta;
            public TouchPhase phase;
            /// <summary>
            /// Defaults to 1; only DoubleTap's second touch passes 2.
            /// </summary>
            public int tapCount = 1;
        }

        /// <summary>
        /// Every finger currently down, in the order they went down; Frames copies each into
        /// Input.SimTouches every frame and drops lifted ones afterwards.
        /// </summary>
        readonly List<Finger> _fingers = new List<Finger>();
        /// <summary>
        /// Null when `fingers` has none down; the two are set and cleared together, so checking
        /// _left alone is enough.
        /// </summary>
        Finger _left, _right; // the two held by `fingers`

        /// <summary>
        /// Numbers are parsed and printed with the invariant culture, so "0.5" means one half
        /// whatever the machine's locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Runs one command line; false when the player quits.
        /// </summary>
        public bool Run(string line)
        {
            // A null separator array splits on any whitespace and empty entries are dropped, so "
            // tap 10   20 " gives three words.
            string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // A blank line runs no frame.
            if (a.Length == 0) return true;
            try
            {
                switch (a[0])
                {
                    case "quit": return false;
                    // Seconds become frames: "wait 0.5" at 60 frames a second runs 30, and
                    // anything that rounds below 1, including 0 or a negative, still runs one. It
                    // returns here, so the trailing frame is not added.
                    case "wait": Frames(Math.Max(1, Mathf.RoundToInt(Num(a, 1) * Engine.FrameRate))); return !Engine.QuitRequested;
                    case "screen": Screen(); break;
                    case "click": Click(Path(a, 1)); break;
                    case "toggle": Toggle(Path(a, 1), OnOff(a, 2)); break;
                    case "slide": Slide(Path(a, 1), Num(a, 2)); break;
                    case "drag": Drag(Path(a, 1), Num(a, 2)); break;
                    // swipe, tap and doubletap run their own frames, so they skip the trailing
                    // frame as well.
                    case "swipe": Swipe(Arg(a, 1)); return !Engine.QuitRequested;
                    case "tap": Tap(new Vector2(Num(a, 1), Num(a, 2)), 1); return !Engine.QuitRequested;
                    case "doubletap": DoubleTap(new Vector2(Num(a, 1), Num(a, 2))); return !Engine.QuitRequested;
                    case "fingers": Fingers(a); break;
                    // The three numbers are Euler angles in degrees about x, y and z, kept until
                    // the next tilt.
                    case "tilt": Input.SimAttitude = Quaternion.Euler(Num(a, 1), Num(a, 2), Num(a, 3)); break;
                    case "key": Key(Arg(a, 1)); break;
                    case "pause": Engine.SetApplicationPause(OnOff(a, 1)); break;
                    // The dump is split into lines, and each line is printed on its own.
                    case "prefs": foreach (string pair in PlayerPrefs.Dump().Split('\n')) Engine.Print("prefs", pair); break;
                    default: Say("unknown command: " + a[0]); break;
                }
            }
            catch (CommandError e)
            {
                // A CommandError is the player's mistake (bad argument, missing or unpressable
                // object): its message goes to the host channel and no exception is logged.
                Say(e.Message);
            }
            catch (Exception e)
            {
                // As Unity's event system does: a script's exception is logged and the game goes on.
                Debug.LogException(e);
            }
            // Every command that gets here, including one that failed, runs one frame so its
            // effect can be seen.
            Frames(1);
            return !Engine.QuitRequested;
        }

        #region frames and fingers

        /// <summary>
        /// Runs n frames, feeding the fingers down to Input.touches; a finger that began or moved
        /// reports Stationary on the next frame, and an ended one is lifted.
        /// </summary>
        public void Frames(int n)
        {
            // Stops early once the game asks to quit.
            for (int i = 0; i < n && !Engine.QuitRequested; i++)
            {
                // Rebuilt from scratch each frame, so only fingers still in _fingers are reported.
                Input.SimTouches.Clear();
                foreach (Finger f in _fingers)
                {
                    Input.SimTouches.Add(new Touch { fingerId = f.id, position = f.pos, deltaPosition = f.delta, phase = f.phase, tapCount = f.tapCount });
                }
                Engine.Frame();
                // Ended and cancelled fingers are dropped after the frame, so each such phase is
                // reported on exactly one frame.
                _fingers.RemoveAll(f => f.phase == TouchPhase.Ended || f.phase == TouchPhase.Canceled);
                foreach (Finger f in _fingers)
                {
                    // Reset after the frame so a Began or Moved phase and its delta are seen once;
                    // a finger left alone keeps reporting Stationary at its last position.
                    f.phase = TouchPhase.Stationary;
                    f.delta = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// Puts a new finger down in phase Began, taking the lowest unused id: with fingers 0 and 2
        /// down, the new one gets 1. Nothing is reported until the next Frames call.
        /// </summary>
        Finger Down(Vector2 pos, int tapCount = 1)
        {
            int id = 0;
            while (_fingers.Exists(f => f.id == id)) id++;
            var finger = new Finger { id = id, pos = pos, phase = TouchPhase.Began, tapCount = tapCount };
            _fingers.Add(finger);
            return finger;
        }

        void Move(Finger f, Vector2 pos)
        {
            // The delta is measured from where the finger was last placed, so two Moves before a
            // frame report only the second step.
            f.delta = pos - f.pos;
            f.pos = pos;
            f.phase = TouchPhase.Moved;
        }

        /// <summary>
        /// One finger moved 600 (sideways) or 400 (up/down) pixels over 6 frames, then lifted.
        /// </summary>
        void Swipe(string dir)
        {
            Vector2 step;
            switch (dir)
            {
                case "left": step = new Vector2(-100, 0); break;
                case "right": step = new Vector2(100, 0); break;
                case "up": step = new Vector2(0, 400 / 6f); break;
                case "down": step = new Vector2(0, -400 / 6f); break;
                default: throw new CommandError("swipe needs left, right, up or down");
            }
            // Starting three steps before the centre and taking six steps puts the centre halfway
            // along the path: a left swipe on a 1920-wide screen runs x from 1260 to 660.
            Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            Finger f = Down(centre - step * 3);
            // One frame reports Began before any movement.
            Frames(1);
            for (int i = 0; i < 6; i++)
            {
                Move(f, f.pos + step);
                Frames(1);
            }
            // One more frame reports the lift, after which Frames drops the finger.
            f.phase = TouchPhase.Ended;
            Frames(1);
        }

        void Tap(Vector2 pos, int tapCount)
        {
            // Two frames in all, one reporting Began and one reporting Ended, with the finger
            // never moving.
            Finger f = Down(pos, tapCount);
            Frames(1);
            f.phase = TouchPhase.Ended;
            Frames(1);
        }

        /// <summary>
        /// Two taps whose touches begin 0.2 s apart.
        /// </summary>
        void DoubleTap(Vector2 pos)
        {
            Tap(pos, 1);
            // Each Tap already takes two frames, so two are subtracted: at 60 frames a second 12 -
            // 2 = 10 frames pass, and the second touch begins 12 frames after the first. If the
            // count comes out zero or negative, no frames run between the taps.
            Frames(Mathf.RoundToInt(0.2f * Engine.FrameRate) - 2);
            Tap(pos, 2);
        }

        /// <summary>
        /// `fingers Y0 Y1` puts (or moves) two fingers at x 200 and 1720; `fingers off` lifts them.
        /// </summary>
        void Fingers(string[] a)
        {
            // Arg throws when no word follows, so a bare `fingers` is an error.
            if (Arg(a, 1) == "off")
            {
                if (_left == null) throw new CommandError("no fingers are down");
                // Both are marked Ended but stay in _fingers until a frame reports the lift; Run's
                // trailing frame does that.
                _left.phase = _right.phase = TouchPhase.Ended;
                _left = _right = null;
                return;
            }
            // Both y values are needed even when moving; x stays fixed, one finger near each side
            // of a 1920-wide screen.
            Vector2 l = new Vector2(200, Num(a, 1)), r = new Vector2(1720, Num(a, 2));
            if (_left == null)
            {
                // The left finger goes down first, so with no other fingers down it gets id 0 and
                // the right one id 1.
                _left = Down(l);
                _right = Down(r);
            }
            else
            {
                // When the fingers are already down, both report Moved with their deltas on the
                // next frame.
                Move(_left, l);
                Move(_right, r);
            }
        }

        void Key(string name)
        {
            KeyCode key;
            // The name is matched to a KeyCode member ignoring case; anything else is reported as
            // unknown.
            if (!Enum.TryParse(name, true, out key)) throw new CommandError("unknown key: " + name);
            Input.SimKeysDown.Add(key);
        }

        #endregion

        #region UI

        void Click(string path)
        {
            // The Button is checked for reachability first, then its onClick listeners are called
            // directly, with no pointer events.
            Button b = Pressable<Button>(path);
            b.onClick.Invoke();
        }

        void Toggle(string path, bool on)
        {
            // Pressable's checks run before the value is set.
            Pressable<Toggle>(path).isOn = on;
        }

        void Slide(string path, float value)
        {
            Pressable<Slider>(path).value = value;
        }

        /// <summary>
        /// A drag of the handle to screen x, at the handle's own height.
        /// </summary>
        void Drag(string path, float x)
        {
            GameObject go = Find(path);
            var handlers = go.GetComponents<MonoBehaviour>();
            // The handle's own world y serves as the pointer's y, so only x changes with the drag.
            var data = new PointerEventData(null)
            {
                position = new Vector2(x, go.transform.position.y),
                enterEventCamera = UIManager.Canvas != null ? UIManager.Canvas.worldCamera : null,
            };
            // Press and enter cameras are the canvas's world camera, or null when UIManager has no
            // canvas.
            data.pressEventCamera = data.enterEventCamera;
            string why = WhyNot(go.transform);
            if (why != null) throw new CommandError(path + ": cannot be dragged: " + why);
            bool any = false;
            // Every IDragHandler on the object gets one OnDrag, whether or not it is enabled; no
            // begin-drag or end-drag event is sent.
            foreach (MonoBehaviour m in handlers)
            {
                var h = m as IDragHandler;
                if (h != null) { h.OnDrag(data); any = true; }
            }
            if (!any) throw new CommandError(path + ": nothing there can be dragged");
        }

        /// <summary>
        /// Finds the object, takes its T component and returns it only if a tap could reach it.
        /// Reasons are tried in order (hierarchy and CanvasGroups, then the component's enabled
        /// flag, then interactable), and only the first is reported.
        /// </summary>
        T Pressable<T>(string path) where T : Selectable
        {
            GameObject go = Find(path);
            T c = go.GetComponent<T>();
            if (c == null) throw new CommandError(path + ": no " + typeof(T).Name + " there");
            string why = WhyNot(c.transform);
            if (why == null && !c.enabled) why = "it is disabled";
            if (why == null && !c.IsInteractable()) why = "it is not interactable";
            if (why != null) throw new CommandError(path + ": cannot be pressed: " + why);
            return c;
        }

        /// <summary>
        /// Why a tap cannot reach this object (inactive, or under a faded or non-blocking
        /// CanvasGroup), or null if it can.
        /// </summary>
        static string WhyNot(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return "it is not active";
            // The walk starts at the object itself, so a CanvasGroup on the control counts too.
            for (Transform p = t; p != null; p = p.parent)
            {
                CanvasGroup cg = p.GetComponent<CanvasGroup>();
                // A missing or disabled group is skipped and the walk goes on to the parent.
                if (cg == null || !cg.enabled) continue;
                // For example, a group at alpha 0 on an object named "Start" gives "Start is faded
                // out".
                if (cg.alpha <= 0.001f) return p.name + " is faded out";
                if (!cg.blocksRaycasts) return p.name + " does not take taps";
                // A group that ignores its parents ends the walk, so groups above it are not
                // checked.
                if (cg.ignoreParentGroups) break;
            }
            return null;
        }

        /// <summary>
        /// Whether text would show: the object is active and no enabled CanvasGroup from it up to
        /// the root has alpha under 0.01. Unlike WhyNot, it ignores blocksRaycasts and
        /// ignoreParentGroups, so text under a group that takes no taps is still listed.
        /// </summary>
        static bool Visible(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return false;
            for (Transform p = t; p != null; p = p.parent)
            {
                CanvasGroup cg = p.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled && cg.alpha < 0.01f) return false;
            }
            return true;
        }

        /// <summary>
        /// The round's state, then every visible Text and every control one can press.
        /// </summary>
        void Screen()
        {
            // The first line gives the round's state from GameManager, RenderManager and
            // UIManager, with ", paused" only while paused.
            Engine.Print("screen", "status " + GameManager.CurrStatus + ", game " + GameManager.CurrGameType
                + ", score " + GameManager.Score + ", best " + GameManager.HighestScore
                + ", theme " + RenderManager.CurrTheme + ", widget " + UIManager.CurrWidget
                + (GameManager.Pause ? ", paused" : ""));
            // Each UI root is walked depth first, so lines come out in hierarchy order.
            foreach (Transform root in SceneBuilder.UIRoots())
            {
                Walk(root, PathOf(root));
            }
            // The story texts in the air, as far as they are faded in.
            foreach (TMPro.TextMeshPro tmp in UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>())
            {
                MeshRenderer r = tmp.GetComponent<MeshRenderer>();
                // Distance along z only, measured from the main camera.
                float ahead = tmp.transform.position.z - Camera.main.transform.position.z;
                // A world text is listed when it has text and a MeshRenderer, lies between 0 and
                // 110 units ahead of the camera in z, and its material's face colour alpha is
                // above 0.01.
                if (tmp.text.Length > 0 && r != null && ahead > 0 && ahead < 110 && r.material.GetColor("_FaceColor").a > 0.01f)
                    Engine.Print("screen", "world text " + PathOf(tmp.transform) + ": " + tmp.text.Replace("\n", "\\n"));
            }
        }

        /// <summary>
        /// Prints the lines for the object at path, then recurses into every child, even under
        /// objects that cannot be pressed; each child's path is built from Segment.
        /// </summary>
        void Walk(Transform t, string path)
        {
            Text text = t.GetComponent<Text>();
            // Newlines are escaped, so each text stays on one printed line.
            if (text != null && text.enabled && text.text.Length > 0 && Visible(t))
                Engine.Print("screen", "text " + path + ": " + text.text.Replace("\n", "\\n"));
            // Controls and drag handles are listed only where a tap can reach the object.
            if (WhyNot(t) == null)
            {
                Selectable s = t.GetComponent<Selectable>();
                // Only Button, Toggle and Slider are reported, and other Selectables print
                // nothing. Toggles show on or off, and sliders show up to two decimals, such as
                // 0.5 or 1.
                if (s != null && s.enabled && s.IsInteractable())
                {
                    if (s is Button) Engine.Print("screen", "button " + path);
                    else if (s is Toggle) Engine.Print("screen", "toggle " + path + " " + (((Toggle)s).isOn ? "on" : "off"));
                    else if (s is Slider) Engine.Print("screen", "slider " + path + " " + ((Slider)s).value.ToString("0.##", Inv));
                }
                // The first enabled IDragHandler prints one handle line with the world x rounded
                // to a whole number, then stops, so an object with several handlers is listed
                // once.
                foreach (MonoBehaviour m in t.GetComponents<MonoBehaviour>())
                {
                    if (m is IDragHandler && m.enabled)
                    {
                        Engine.Print("screen", "handle " + path + " x " + t.position.x.ToString("0", Inv));
                        break;
                    }
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                Walk(c, path + "/" + Segment(c));
            }
        }

        /// <summary>
        /// The name of the object in a path: "name#2" for the second child of that name, etc.
        /// </summary>
        static string Segment(Transform t)
        {
            // Scene roots keep their bare name.
            if (t.parent == null) return t.name;
            int n = 0;
            // Counts same-named siblings up to and including this one: three children all named
            // "Button" become "Button", "Button#2" and "Button#3".
            for (int i = 0; i < t.parent.childCount; i++)
            {
                Transform c = t.parent.GetChild(i);
                if (c.name == t.name) n++;
                if (c == t) break;
            }
            // n is at least 1, because t counts itself.
            return n > 1 ? t.name + "#" + n : t.name;
        }

        /// <summary>
        /// Builds the path by prepending each ancestor's segment, the same form that Find resolves.
        /// </summary>
        static string PathOf(Transform t)
        {
            var sb = new StringBuilder(Segment(t));
            for (Transform p = t.parent; p != null; p = p.parent) sb.Insert(0, Segment(p) + "/");
            return sb.ToString();
        }

        /// <summary>
        /// The object at a full path "Root/child/...", among the scene's roots.
        /// </summary>
        static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (Transform root in SceneBuilder.UIRoots())
            {
                // The root is matched by its bare name, not by Segment; each root whose name
                // matches is tried in turn until one resolves.
                if (root.name != parts[0]) continue;
                Transform t = root;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    Transform next = null;
                    for (int j = 0; j < t.childCount && next == null; j++)
                        if (Segment(t.GetChild(j)) == parts[i]) next = t.GetChild(j);
                    t = next;
                }
                if (t != null) return t.gameObject;
            }
            throw new CommandError("no object at " + path);
        }

        #endregion

        #region arguments

        /// <summary>
        /// Thrown for player mistakes; Run prints its message instead of logging an exception.
        /// </summary>
        class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        static void Say(string text)
        {
            Engine.Print("host", text);
        }

        static string Arg(string[] a, int i)
        {
            // a[0] is the command word, so the message names the command.
            if (i >= a.Length) throw new CommandError(a[0] + ": missing argument");
            return a[i];
        }

        static string Path(string[] a, int i)
        {
            return Arg(a, i);
        }

        static float Num(string[] a, int i)
        {
            float v;
            // NumberStyles.Float with the invariant culture accepts "1.5", "-3" and "2e1", but not
            // "1,5".
            if (!float.TryParse(Arg(a, i), NumberStyles.Float, Inv, out v)) throw new CommandError(a[0] + ": not a number: " + a[i]);
            return v;
        }

        static bool OnOff(string[] a, int i)
        {
            string s = Arg(a, i);
            // Only the exact lowercase words are accepted.
            if (s == "on") return true;
            if (s == "off") return false;
            throw new CommandError(a[0] + ": say on or off, not " + s);
        }

        #endregion
    }
}
