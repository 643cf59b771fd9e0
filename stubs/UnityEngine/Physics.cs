// Stand-in for the Unity engine's Physics queries, RaycastHit and LayerMask: ray and sphere tests against the
// world bounds of the enabled colliders on active objects, hits sorted by distance; draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider c, Vector3 p, Vector3 n, float d) { collider = c; point = p; normal = n; distance = d; }
        public Collider collider { get; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        // The engine's built-in layers and the names the project asks for (Player to HUD as Const numbers them); other layers are unnamed.
        private static readonly string[] Names = new string[32];
        static LayerMask()
        {
            string[] named = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
                "Player", "Enemy", "Ally", "EnemyTank", "GUI", "HUD", "Ground", "NoEnemyCollision",
                "medium_decoration", "medium_decoration_water_reflection", "small_decoration_water_reflection",
                "big_decoration_water_reflection", "distortion", "ProceduralSkybox", "RainPlane" };
            Array.Copy(named, Names, named.Length);
        }

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Names[layer] ?? "" : ""; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        internal static List<Collider> Colliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = o as Collider;
                if (c != null && c.enabled && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0) list.Add(c);
            }
            return list;
        }

        // Every collider that the ray (grown by radius) meets within maxDistance, nearest first.
        private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (!c.Intersect(origin, d, radius, out float t, out Vector3 n) || t > maxDistance) continue;
                Vector3 p = origin + d * t;
                if (radius > 0f) p = c.ClosestPointOnBounds(p);
                hits.Add(new RaycastHit(c, p, n, t));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static bool First(RaycastHit[] hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, distance, layerMask).Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(origin, direction, 0f, distance, layerMask), out hitInfo);
        }
        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, 0f, distance, layerMask).Length > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(ray.origin, ray.direction, 0f, distance, layerMask), out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, end - start, 0f, (end - start).magnitude, layerMask).Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, 0f, distance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, distance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, radius, distance, layerMask);
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, distance, layerMask);
        }

        // A capsule sweep: a sphere cast from each end and from the middle, the nearest hit per collider kept.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var nearest = new Dictionary<Collider, RaycastHit>();
            foreach (Vector3 o in new[] { point1, (point1 + point2) * 0.5f, point2 })
                foreach (RaycastHit h in Cast(o, direction, radius, distance, layerMask))
                    if (!nearest.TryGetValue(h.collider, out RaycastHit old) || h.distance < old.distance) nearest[h.collider] = h;
            var hits = new List<RaycastHit>(nearest.Values);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).FindAll(c => c.SqrDistance(position) <= radius * radius).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Exists(c => c.SqrDistance(position) <= radius * radius);
        }
    }
}
