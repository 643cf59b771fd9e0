// Stand-in for the Unity engine's colliders: keep their shape, give world bounds from the transform, draw nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The nearest Rigidbody on this object or a parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
                return null;
            }
        }

        // The world axis-aligned box of the shape; a bare Collider is a unit box.
        public virtual Bounds bounds => BoxBounds(Vector3.zero, Vector3.one);

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!Intersect(ray.origin, ray.direction.normalized, 0f, out float t, out Vector3 normal) || t > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.origin + ray.direction.normalized * t, normal, t);
            return true;
        }

        // Ray against the shape grown by `grow` (a sphere cast); a ray that starts inside does not hit, as in the engine.
        internal virtual bool Intersect(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            b.Expand(grow * 2f);
            return RayBox(b, origin, dir, out distance, out normal);
        }

        /// <summary>
        /// For every collider but a sphere, this is the squared distance to the world axis-aligned
        /// bounds, not to the shape itself as in Unity.
        /// </summary>
        internal virtual float SqrDistance(Vector3 point) { return (bounds.ClosestPoint(point) - point).sqrMagnitude; }

        internal Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(size.x * s.x * 0.5f, 0f, 0f), ay = r * new Vector3(0f, size.y * s.y * 0.5f, 0f), az = r * new Vector3(0f, 0f, size.z * s.z * 0.5f);
            Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(t.TransformPoint(center), e * 2f);
        }

        internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }

        // Slab test; the normal is that of the face the ray enters through.
        internal static bool RayBox(Bounds b, Vector3 o, Vector3 d, out float distance, out Vector3 normal)
        {
            Vector3 mn = b.min, mx = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i];
                if (Mathf.Abs(di) < 1e-9f) { if (oi < mn[i] || oi > mx[i]) return false; continue; }
                float t1 = (mn[i] - oi) / di, t2 = (mx[i] - oi) / di;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[i] = sign; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            distance = tmin;
            return true;
        }

        internal static bool RaySphere(Vector3 center, float radius, Vector3 o, Vector3 d, out float distance, out Vector3 normal)
        {
            Vector3 oc = o - center;
            float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - radius * radius, disc = b * b - c;
            distance = 0f; normal = Vector3.zero;
            if (c < 0f || disc < 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            if (distance < 0f) return false;
            normal = (o + d * distance - center).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get => size * 0.5f; set => size = value * 2f; }
        public override Bounds bounds => BoxBounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        private float WorldRadius => radius * MaxAbs(transform.lossyScale);
        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }

        internal override bool Intersect(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal)
        {
            return RaySphere(transform.TransformPoint(center), WorldRadius + grow, origin, dir, out distance, out normal);
        }

        internal override float SqrDistance(Vector3 point)
        {
            float d = Mathf.Max(0f, (point - transform.TransformPoint(center)).magnitude - WorldRadius);
            return d * d;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, axis = Vector3.zero;
                axis[direction] = 1f;
                float r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
                float half = Mathf.Max(0f, height * Mathf.Abs(s[direction]) * 0.5f - r);
                Vector3 c = transform.TransformPoint(center), a = transform.rotation * axis * half;
                Bounds b = new Bounds(c + a, Vector3.zero);
                b.Encapsulate(c - a);
                b.Expand(r * 2f);
                return b;
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds
        {
            get { if (sharedMesh == null) return BoxBounds(Vector3.zero, Vector3.one); Bounds b = sharedMesh.bounds; return BoxBounds(b.center, b.size); }
        }
    }
}
