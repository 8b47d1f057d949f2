// Stand-in for Unity's player loop (Unity is not on this machine): the host-facing Engine runs simulated frames in
// Unity's order and prints what a player sees and hears; SceneManager loads scenes through the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const int FrameRate = 30;
        public static Action<string> SceneLoader;
        public static bool QuitRequested;

        static string _dataFolder;
        public static string DataFolder
        {
            get => _dataFolder ?? Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath ?? "PlayerPrefs.txt"));
            set => _dataFolder = string.IsNullOrEmpty(value) ? null : value;
        }

        internal static readonly List<MonoBehaviour> _Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> _PendingDestroy = new List<Object>();
        static readonly Queue<Action> _Posted = new Queue<Action>();
        static readonly List<GameObject> _Loaded = new List<GameObject>();
        static int _loadDepth;
        static string _pendingScene;
        static AsyncOperation _pendingOp;

        public static void Print(string tag, string text) =>
            Console.Out.WriteLine(string.IsNullOrEmpty(text) ? "[" + tag + "]" : "[" + tag + "] " + text);

        public static void Post(Action a) => _Posted.Enqueue(a);

        #region Loading

        internal static bool Loading => _loadDepth > 0;
        internal static void NoteCreated(GameObject go) { if (Loading && !_Loaded.Contains(go)) _Loaded.Add(go); }

        public static void BeginLoad() => _loadDepth++;
        public static void EndLoad()
        {
            if (_loadDepth == 0 || --_loadDepth > 0) return;
            var list = _Loaded.OrderBy(g => g._id).ToList();
            _Loaded.Clear();
            foreach (var go in list)
                foreach (var c in go._components.ToArray())
                {
                    if (go._destroyed || !go.activeInHierarchy) break;
                    if (c is Behaviour b && !b._destroyed) b.Activate();
                }
        }

        internal static void LoadScene(string name, AsyncOperation op) { _pendingScene = name; _pendingOp = op; }

        #endregion

        #region Frame

        public static void RunSeconds(float s)
        {
            int n = (int)Math.Round(s * FrameRate);
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            // Each simulated frame gets a fixed step of 1/FrameRate, which is 1/30 s, however much
            // real time has passed. Unity measures the real time between frames.
            Time.BeginFrame(1f / FrameRate);
            for (int n = _Posted.Count; n > 0; n--) Guard(_Posted.Dequeue());
            foreach (var b in _Behaviours.ToArray())
                if (!b._started && b._live && !b._destroyed) { b._started = true; Send(b, "Start"); }
            while (Time.TakeFixedStep())
            {
                Run("FixedUpdate");
                Physics.Step();
            }
            Time._inFixed = false;
            Run("Update");
            Guard(() => DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime));
            Run("LateUpdate");
            AudioSource.Tick(Time.unscaledDeltaTime);
            DestroyPending();
            if (_pendingScene != null) SwitchScene();
            Input.SimKeysDown.Clear();
        }

        static void Run(string message)
        {
            foreach (var b in _Behaviours.ToArray())
                if (b._started && b._live && !b._destroyed) Send(b, message);
        }

        static void DestroyPending()
        {
            while (_PendingDestroy.Count > 0)
            {
                var list = _PendingDestroy.ToArray();
                _PendingDestroy.Clear();
                foreach (var o in list) Object.DestroyImmediate(o);
            }
            GameObject._All.RemoveAll(g => g._destroyed);
            _Behaviours.RemoveAll(b => b._destroyed);
            Camera._All.RemoveAll(c => c._destroyed);
        }

        static void SwitchScene()
        {
            string name = _pendingScene;
            var op = _pendingOp;
            _pendingScene = null;
            foreach (var go in GameObject._All.ToArray())
                if (!go._destroyed && go.transform._parent == null && !go._dontDestroy) go.DestroyNow();
            DestroyPending();
            BeginLoad();
            try { SceneLoader?.Invoke(name); }
            finally { EndLoad(); }
            op?.Finish();
        }

        public static void SetApplicationPause(bool paused)
        {
            foreach (var b in _Behaviours.ToArray())
                if (b._awoken && !b._destroyed && b.gameObject.activeInHierarchy) Send(b, "OnApplicationPause", paused);
        }

        #endregion

        #region Messages

        static readonly Dictionary<(Type, string, Type), MethodInfo> _Methods = new Dictionary<(Type, string, Type), MethodInfo>();

        // Unity's messages: a method of that name on the runtime type or a base type, public or private, taking the
        // argument (or nothing).
        static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            if (_Methods.TryGetValue((type, name, argType), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
                m = argType == null ? null
                    : all.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsAssignableFrom(argType));
                m = m ?? all.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            return _Methods[(type, name, argType)] = m;
        }

        internal static bool Send(MonoBehaviour b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name, arg?.GetType());
            if (m == null) return false;
            Guard(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }));
            return true;
        }

        // Like Unity, an exception in a script is logged and the frame goes on.
        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        #endregion

        public static void Reset()
        {
            foreach (var go in GameObject._All.ToArray()) if (!go._destroyed) go.DestroyNow();
            DestroyPending();
            _Posted.Clear();
            _Loaded.Clear();
            _loadDepth = 0;
            _pendingScene = null;
            QuitRequested = false;
            Time.Reset();
            Physics.Reset();
            Input.SimTouches.Clear();
            Input.SimKeysDown.Clear();
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress is 0.9 from the call until the scene switch, then 1. In Unity it rises from 0
        /// as the load advances.
        /// </summary>
        public float progress => isDone ? 1f : 0.9f;
        internal void Finish() => isDone = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            // Here the load is only recorded. The whole switch happens at the end of the
            // Engine.Frame that is running or comes next. A second call before then replaces the
            // first, and the first operation never reports done. Unity loads the scene in the
            // background over later frames.
            Engine.LoadScene(sceneName, op);
            return op;
        }
    }
}
