// Stand-in for Unity's engine objects (Unity is not on this machine): Object (destroyed == null, Instantiate that
// clones a whole hierarchy, Destroy), GameObject, Component, Behaviour and MonoBehaviour with Unity's message order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _NextId;
        internal int _id = ++_NextId;
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => _id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object x, Object y) => Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !Dead(o);

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, false, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy._id = ++_NextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            clone.name = src.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null) t.Attach(parent);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (worldSpace || parent == null) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            if (clone.activeInHierarchy) GameObject.ActivateTree(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var st = src.transform;
            var go = new GameObject(src.name, (Transform)Activator.CreateInstance(st.GetType(), true));
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.transform.CopyPose(st);
            map[src] = go;
            map[st] = go.transform;
            foreach (var c in src._components.Skip(1).ToArray())
            {
                if (c._destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
                map[c] = nc;
            }
            foreach (var child in st._children.ToArray())
            {
                var cgo = CloneTree(child.gameObject, map);
                cgo.transform._parent = go.transform;
                go.transform._children.Add(cgo.transform);
            }
            return go;
        }

        static readonly HashSet<Type> _EngineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        // Copies what Unity would serialize: for game types public or [SerializeField] fields of serializable types;
        // stand-in types copy all their fields. Object references inside the cloned hierarchy point at the clones.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !_EngineBases.Contains(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (CopyValue(f.GetValue(src), stub, map, depth, out object v)) f.SetValue(dst, v);
                }
            }
        }

        static bool CopyValue(object v, bool stub, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var n)) result = n; return true; }
            if (v is Delegate) { result = null; return false; }
            Type t = v.GetType();
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) if (CopyValue(arr.GetValue(i), stub, map, depth, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) if (CopyValue(item, stub, map, depth, out var e)) nl.Add(e);
                result = nl;
                return true;
            }
            bool system = t.Namespace != null && t.Namespace.StartsWith("System");
            if (system || (!stub && !t.IsDefined(typeof(SerializableAttribute), false)) || depth > 7) return stub && system;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            result = copy;
            return true;
        }

        #endregion

        #region Destroy

        public static void Destroy(Object obj)
        {
            if (Dead(obj)) return;
            // Objects that are neither a GameObject nor a Component are marked destroyed at once
            // in this stub, whereas Unity delays every Destroy until after the current Update
            // loop.
            if (obj is GameObject || obj is Component) Engine._PendingDestroy.Add(obj);
            else obj._destroyed = true;
        }

        public static void DestroyImmediate(Object obj)
        {
            if (Dead(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj._destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        #endregion

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject._All.Where(g => !g._destroyed && g.activeInHierarchy)
                .SelectMany(g => g._components.Cast<Object>().Prepend(g)).Where(o => !o._destroyed).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _All = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroy;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when a tag that is
        /// not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Transform()) { }
        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, Transform t)
        {
            this.name = name;
            Attach(t);
            _All.Add(this);
            Engine.NoteCreated(this);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t._parent) if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }
        public bool CompareTag(string t) => tag == t;

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour mb) Engine._Behaviours.Add(mb);
            if (c is Camera cam) Camera._All.Add(cam);
        }

        #region Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (type == typeof(RectTransform)) return ReplaceTransform();
            if (type == typeof(Transform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b && activeInHierarchy)
            {
                if (Engine.Loading) Engine.NoteCreated(this);
                else b.Activate();
            }
            return c;
        }

        Transform ReplaceTransform()
        {
            var old = transform;
            if (old is RectTransform rt0) return rt0;
            var rt = new RectTransform { _gameObject = this, _parent = old._parent, _children = old._children };
            rt.CopyPose(old);
            foreach (var ch in rt._children) ch._parent = rt;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            _components[0] = rt;
            old._destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { foreach (var c in _components) if (!c._destroyed && c is T t) return t; return default; }
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var ch in go.transform._children) Collect(ch.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        #endregion

        #region Activation

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was == activeInHierarchy) return;
            if (value) ActivateTree(this, true);
            else DeactivateTree(this, true);
        }

        // Awake (once) and OnEnable for every behaviour that just became active in the hierarchy.
        internal static void ActivateTree(GameObject go, bool root)
        {
            if (!root && !go._activeSelf) return;
            if (Engine.Loading) Engine.NoteCreated(go);
            else
                foreach (var c in go._components.ToArray())
                {
                    if (!go.activeInHierarchy || go._destroyed) return;
                    if (c is Behaviour b && !b._destroyed) b.Activate();
                }
            foreach (var ch in go.transform._children.ToArray()) ActivateTree(ch.gameObject, false);
        }

        internal static void DeactivateTree(GameObject go, bool root)
        {
            if (!root && !go._activeSelf) return;
            foreach (var c in go._components.ToArray()) if (c is Behaviour b) b.Deactivate();
            foreach (var ch in go.transform._children.ToArray()) DeactivateTree(ch.gameObject, false);
        }

        #endregion

        #region Destroy

        internal void DestroyNow()
        {
            if (_destroyed) return;
            if (activeInHierarchy) DeactivateTree(this, true);
            transform.Detach();
            DestroyTree(this);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var ch in go.transform._children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go._components.ToArray()) c.DestroyComponent();
            go._destroyed = true;
        }

        internal void RemoveComponent(Component c)
        {
            // A Transform is skipped without any message in this stub, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (c is Transform) return;
            if (c is Behaviour b) b.Deactivate();
            c.DestroyComponent();
            _components.Remove(c);
        }

        #endregion

        #region Find and messages

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in _All.ToArray())
            {
                if (go._destroyed || go.name != parts[0] || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform._parent != null) continue;
                if (parts.Length == 1) return go;
                var t = go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in _components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) found |= Engine.Send(mb, methodName, value);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        #endregion
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.tag == t;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);

        internal virtual void DestroyComponent() => _destroyed = true;
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken, _live;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!value) Deactivate();
                else if (_awoken && gameObject.activeInHierarchy) Activate();
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (!_awoken) { _awoken = true; OnEngineAwake(); }
            if (_enabled && !_live && !_destroyed && gameObject.activeInHierarchy) { _live = true; OnEngineEnable(); }
        }
        internal void Deactivate()
        {
            if (!_live) return;
            _live = false;
            OnEngineDisable();
        }
        internal override void DestroyComponent()
        {
            Deactivate();
            bool awoken = _awoken;
            _destroyed = true;
            if (awoken) OnEngineDestroy();
        }

        internal virtual void OnEngineAwake() { }
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
        internal virtual void OnEngineDestroy() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        internal override void OnEngineAwake() => Engine.Send(this, "Awake");
        internal override void OnEngineEnable() => Engine.Send(this, "OnEnable");
        internal override void OnEngineDisable() => Engine.Send(this, "OnDisable");
        internal override void OnEngineDestroy() => Engine.Send(this, "OnDestroy");
    }
}
