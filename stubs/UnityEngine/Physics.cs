// Stand-in for Unity's physics (Unity is not on this machine): colliders as world-space boxes, trigger enter
// detection after each fixed step, and raycasts against those boxes. Nothing moves by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // World-space axis-aligned box around the collider's local box (rotation and lossy scale included).
        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 e);
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
        internal virtual void LocalBox(out Vector3 center, out Vector3 extents) { center = Vector3.zero; extents = Vector3.one * 0.5f; }
        internal bool Live => !_destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = size * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// A sphere is treated as the cube that encloses it, so its corners still catch triggers
        /// and rays, unlike Unity's true sphere.
        /// </summary>
        internal override void LocalBox(out Vector3 c, out Vector3 e) { c = center; e = Vector3.one * radius; }
    }

    /// <summary>
    /// These settings are stored but never applied, so nothing falls or moves, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, not from the project's layer settings as in
        /// Unity.
        /// </summary>
        static readonly string[] _Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Wall" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => Array.IndexOf(_Names, layerName);
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> _Overlaps = new HashSet<(Collider, Collider)>();

        static List<(Collider c, Bounds b)> LiveColliders() =>
            Object.FindObjectsOfType<Collider>().Where(c => c.Live).Select(c => (c, c.bounds)).ToList();

        // After each fixed step: OnTriggerEnter to the MonoBehaviours of both objects when a pair starts overlapping.
        internal static void Step()
        {
            var list = LiveColliders().OrderBy(x => x.b.min.z).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count && list[j].b.min.z < list[i].b.max.z; j++)
                {
                    var (a, ab) = list[i];
                    var (b, bb) = list[j];
                    // Unity sends trigger messages only when one of the pair has a Rigidbody; this
                    // stub needs none.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlap(ab, bb)) continue;
                    var key = a._id < b._id ? (a, b) : (b, a);
                    now.Add(key);
                    if (!_Overlaps.Contains(key)) { Enter(key.Item1, key.Item2); Enter(key.Item2, key.Item1); }
                }
            _Overlaps = now;
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        static void Enter(Collider self, Collider other)
        {
            if (!self.Live || !other.Live) return;
            foreach (var mb in self.GetComponents<MonoBehaviour>())
                if (mb._awoken && !mb._destroyed) Engine.Send(mb, "OnTriggerEnter", other);
        }

        internal static void Reset() => _Overlaps.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var (c, b) in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !Slab(ray, b, out float d) || d > best) continue;
                best = d;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return found;
        }

        // Ray against a box: distance of entry (0 when the ray starts inside).
        static bool Slab(Ray r, Bounds b, out float dist)
        {
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = r.origin[i], d = r.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) { dist = 0; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { dist = 0; return false; }
            }
            // A ray that starts inside a box hits it at distance 0 here, whereas Unity's Raycast
            // skips colliders that contain its origin.
            dist = tmin;
            return true;
        }
    }
}
