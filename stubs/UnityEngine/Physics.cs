// Stand-in for the engine's physics, reduced to what the game asks of it: box and sphere
// colliders, overlap and ray queries, and trigger/collision enter messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool enabledField = true;
        [SerializeField] bool isTriggerField;
        public bool enabled { get => enabledField; set => enabledField = value; }
        public bool isTrigger { get => isTriggerField; set => isTriggerField = value; }
        internal virtual Vector3 Center => transform.position;
        internal virtual Vector3 HalfSize => Vector3.zero;
        internal virtual float Radius => -1f;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 centerField;
        [SerializeField] Vector3 sizeField = Vector3.one;
        public Vector3 center { get => centerField; set => centerField = value; }
        public Vector3 size { get => sizeField; set => sizeField = value; }
        internal override Vector3 Center => transform.TransformPoint(centerField);
        /// <summary>
        /// Half extents are taken along the world axes and ignore rotation, so a rotated box is
        /// tested as if unrotated, unlike Unity, where a BoxCollider turns with its transform.
        /// </summary>
        internal override Vector3 HalfSize
        {
            get { var s = transform.lossyScale; return new Vector3(Math.Abs(s.x * sizeField.x), Math.Abs(s.y * sizeField.y), Math.Abs(s.z * sizeField.z)) / 2f; }
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 centerField;
        [SerializeField] float radiusField = 0.5f;
        public Vector3 center { get => centerField; set => centerField = value; }
        public float radius { get => radiusField; set => radiusField = value; }
        internal override Vector3 Center => transform.TransformPoint(centerField);
        internal override float Radius { get { var s = transform.lossyScale; return radiusField * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        internal static readonly List<Collider> colliders = new List<Collider>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        internal static void Reset() { colliders.Clear(); touching.Clear(); ignored.Clear(); }

        static IEnumerable<Collider> Live() => colliders.Where(c => !c.destroyed && c.enabled && c.gameObject.InScene && c.gameObject.activeInHierarchy).ToList();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (a == null || b == null) return;
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        static Vector3 Closest(Collider c, Vector3 p)
        {
            var ctr = c.Center;
            if (c.Radius >= 0)
            {
                var d = p - ctr;
                return d.magnitude <= c.Radius ? p : ctr + d.normalized * c.Radius;
            }
            var h = c.HalfSize;
            return new Vector3(Mathf.Clamp(p.x, ctr.x - h.x, ctr.x + h.x), Mathf.Clamp(p.y, ctr.y - h.y, ctr.y + h.y), Mathf.Clamp(p.z, ctr.z - h.z, ctr.z + h.z));
        }

        static bool Overlaps(Collider c, Vector3 center, float radius) => (Closest(c, center) - center).magnitude <= radius;

        static bool Overlaps(Collider a, Collider b)
        {
            if (a.Radius >= 0) return Overlaps(b, a.Center, a.Radius);
            if (b.Radius >= 0) return Overlaps(a, b.Center, b.Radius);
            Vector3 ca = a.Center, cb = b.Center, ha = a.HalfSize, hb = b.HalfSize;
            return Math.Abs(ca.x - cb.x) <= ha.x + hb.x && Math.Abs(ca.y - cb.y) <= ha.y + hb.y && Math.Abs(ca.z - cb.z) <= ha.z + hb.z;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Live().Where(c => Overlaps(c, position, radius)).ToArray();

        /// <summary>
        /// A ray whose origin is inside a sphere or box hits it at distance 0 here, unlike Unity,
        /// where a raycast does not detect a collider that contains its origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Live())
            {
                float? t = c.Radius >= 0 ? HitSphere(ray, c.Center, c.Radius) : HitBox(ray, c.Center, c.HalfSize);
                if (t.HasValue && t.Value <= best) { best = t.Value; hitInfo = new RaycastHit { collider = c, distance = t.Value, point = ray.origin + ray.direction * t.Value }; }
            }
            return hitInfo.collider != null;
        }

        static float? HitSphere(Ray r, Vector3 c, float radius)
        {
            var oc = r.origin - c;
            float b = Vector3.Dot(oc, r.direction), q = oc.sqrMagnitude - radius * radius, disc = b * b - q;
            if (disc < 0) return null;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : (q <= 0 ? 0 : null);
        }

        static float? HitBox(Ray r, Vector3 c, Vector3 h)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? r.origin.x : i == 1 ? r.origin.y : r.origin.z;
                float d = i == 0 ? r.direction.x : i == 1 ? r.direction.y : r.direction.z;
                float lo = (i == 0 ? c.x - h.x : i == 1 ? c.y - h.y : c.z - h.z), hi = (i == 0 ? c.x + h.x : i == 1 ? c.y + h.y : c.z + h.z);
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return null; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return null;
            }
            return tmin;
        }

        /// <summary>Sends the enter messages for pairs that started to overlap this frame.</summary>
        internal static void Step()
        {
            var live = Live().ToList();
            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    if (a.gameObject == b.gameObject || !Overlaps(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) enters.Add((a, b));
                }
            touching = now;
            // Only enter messages are sent, and no Rigidbody is needed on either side; Unity also
            // sends stay and exit messages, and sends none of them unless at least one of the pair
            // has a Rigidbody.
            foreach (var (a, b) in enters)
            {
                if (a.destroyed || b.destroyed) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    a.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                    b.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
                else if (!ignored.Contains((a, b)))
                {
                    a.SendMessage("OnCollisionEnter", new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
                    b.SendMessage("OnCollisionEnter", new Collision { collider = a }, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
