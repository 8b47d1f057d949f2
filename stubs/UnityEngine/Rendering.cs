// Stand-in for Unity's rendering and audio (Unity is not on this machine): nothing is drawn or played; cameras,
// lights, particles, materials and audio sources keep their state, and a played sound prints `[sound] <clip name>`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> _All = new List<Camera>();

        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var c in _All)
                    if (!c._destroyed && c.enabled && c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            float nx = p.x / (z * TanHalf * aspect), ny = p.y / (z * TanHalf);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, p.z);
        }

        // Camera-space direction through a screen point, with z = 1.
        Vector3 Direction(Vector3 screen) => new Vector3(
            (2 * screen.x / Screen.width - 1) * TanHalf * aspect, (2 * screen.y / Screen.height - 1) * TanHalf, 1);

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 d = Direction(position);
            return new Ray(transform.position + transform.rotation * (d * nearClipPlane), transform.rotation * d);
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
        public static float fogStartDistance = 0f;
        public static float fogEndDistance = 300f;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        // Writes go straight to the particle system, as Unity's modules do.
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxGradient startColor { get => _ps.startColor; set => _ps.startColor = value.color; }
            public bool loop { get => _ps.loop; set => _ps.loop = value; }
        }

        public Color startColor = Color.white;
        public bool loop = true;
        [NonSerialized] bool _playing, _paused;

        public MainModule main => new MainModule(this);
        public bool isPlaying => _playing;

        IEnumerable<ParticleSystem> All(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in All(withChildren)) { p._playing = true; p._paused = false; } }
        public void Stop(bool withChildren = true) { foreach (var p in All(withChildren)) { p._playing = false; p._paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in All(withChildren)) if (p._playing) { p._playing = false; p._paused = true; } }
        /// <summary>
        /// Empty body: this stub holds no particles, so nothing is removed. Unity's Clear removes
        /// every live particle from the system and, by default, from its children.
        /// </summary>
        public void Clear(bool withChildren = true) { }
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> _Ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!_Ids.TryGetValue(name, out int id)) _Ids[name] = id = _Ids.Count + 1;
            return id;
        }
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        /// <summary>
        /// Only sets the flag. Unity's WarmUp compiles the collection's shader variants, and
        /// nothing here does that.
        /// </summary>
        public void WarmUp() => isWarmedUp = true;
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> _props = new Dictionary<int, object>();
        static readonly int _Color = Shader.PropertyToID("_Color"), _MainTex = Shader.PropertyToID("_MainTex");

        public Material() { name = "Material"; }
        public Material(Material source)
        {
            name = source.name;
            foreach (var p in source._props) _props[p.Key] = p.Value;
        }

        public Color color { get => GetColor(_Color); set => SetColor(_Color, value); }
        public Texture mainTexture { get => GetTexture(_MainTex); set => SetTexture(_MainTex, value); }

        T Get<T>(int id, T def) => _props.TryGetValue(id, out var v) && v is T t ? t : def;
        public Color GetColor(int id) => Get(id, Color.white);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => _props[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => Get(id, 0f);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetFloat(int id, float value) => _props[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public Texture GetTexture(int id) => Get<Texture>(id, null);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public void SetTexture(int id, Texture value) => _props[id] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool _ownMaterial;

        // Like Unity, the first read of .material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!_ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                _ownMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; _ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }

    public class Animator : Behaviour
    {
        // Stand-in only: the last state asked for by Play.
        [NonSerialized] public string CurrentState;
        /// <summary>
        /// layer and normalizedTime are ignored and no animation advances. Unity's Play switches to
        /// the state and runs it from then on.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => CurrentState = stateName;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>
        /// channels and stream are ignored and no sample data is kept, only the name and the length
        /// (lengthSamples / frequency, e.g. 44100 / 22050 = 2 s). Unity's clip also holds the
        /// samples for GetData and SetData.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> _Playing = new List<AudioSource>();

        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;
        public bool playOnAwake = true;
        [NonSerialized] public float time;
        [NonSerialized] bool _playing;

        public bool isPlaying => _playing;

        public void Play()
        {
            if (clip == null) return;
            Engine.Print("sound", clip.name);
            time = 0;
            Resume();
        }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null) Engine.Print("sound", clip.name); }
        public void Stop() { _playing = false; time = 0; _Playing.Remove(this); }
        public void Pause() { _playing = false; _Playing.Remove(this); }
        public void UnPause() { if (clip != null && !_playing) Resume(); }
        void Resume() { _playing = true; if (!_Playing.Contains(this)) _Playing.Add(this); }

        internal override void OnEngineEnable() { if (playOnAwake) Play(); }
        internal override void OnEngineDisable() => Stop();

        // Audio runs on real (unscaled) time; a clip that is not looping stops at its end.
        internal static void Tick(float dt)
        {
            foreach (var s in _Playing.ToArray())
            {
                if (s._destroyed) { _Playing.Remove(s); continue; }
                float len = s.clip != null ? s.clip.length : 0;
                s.time += dt;
                if (len <= 0 || s.time < len) continue;
                if (s.loop) s.time %= len;
                else s.Stop();
            }
        }
    }
}
