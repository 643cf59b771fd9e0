// Stand-in for the Unity engine's Rigidbody and the physics step: keeps velocity and mass, moves non-kinematic
// bodies under gravity until they meet a collider, and sends OnTriggerEnter/OnTriggerExit; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime
                      : mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime
                      : mode == ForceMode.Impulse ? force / mass : force;
        }

        public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.rotation * torque, ForceMode.Force); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        /// <summary>
        /// Torque is divided by mass here, whereas Unity scales the change in angular velocity by
        /// the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            if (isKinematic) return;
            angularVelocity += mode == ForceMode.Force ? t / mass * Time.fixedDeltaTime
                             : mode == ForceMode.Acceleration ? t * Time.fixedDeltaTime
                             : mode == ForceMode.Impulse ? t / mass : t;
        }

        // A push away from the centre (lowered by upwardsModifier), fading linearly to nothing at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = position - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = (position - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((d.sqrMagnitude > 0f ? d.normalized : Vector3.up) * explosionForce * falloff, mode);
        }

        /// <summary>
        /// Only gravity acts, and a body that would hit a non-trigger collider during the step
        /// stops dead at the hit point with all velocity cleared, whereas Unity resolves contacts
        /// with bounce and friction.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic || !gameObject.activeInHierarchy) return;
            if (useGravity) velocity += Physics.gravity * dt;
            Vector3 step = velocity * dt;
            float len = step.magnitude;
            if (len > 0f)
            {
                foreach (RaycastHit h in Physics.RaycastAll(position, step, len))
                    if (!h.collider.isTrigger && h.collider.attachedRigidbody != this)
                    {
                        position = h.point;
                        velocity = Vector3.zero;
                        angularVelocity = Vector3.zero;
                        return;
                    }
                position += step;
            }
            float w = angularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * Mathf.Rad2Deg * dt, angularVelocity / w) * transform.rotation;
        }
    }

    internal static class PhysicsStep
    {
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { _touching.Clear(); }

        // One fixed step: bodies move, then each trigger that starts or stops overlapping another collider
        // (one of the two carrying a Rigidbody) tells both objects.
        internal static void Run(float dt)
        {
            // Overlap is tested on axis-aligned bounding boxes rather than collider shapes, so
            // triggers can fire where Unity's would not, and no OnTriggerStay or collision
            // messages are sent.
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody))) ((Rigidbody)o).Integrate(dt);
            List<Collider> all = Physics.Colliders(Physics.AllLayers);
            var bounds = new Dictionary<Collider, Bounds>();
            foreach (Collider c in all) bounds[c] = c.bounds;
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider t in all)
            {
                if (!t.isTrigger) continue;
                Rigidbody rt = t.attachedRigidbody;
                foreach (Collider c in all)
                {
                    if (c == t || (c.isTrigger && now.Contains((c, t)))) continue;
                    Rigidbody rc = c.attachedRigidbody;
                    if ((rt == null && rc == null) || rt == rc || !bounds[t].Intersects(bounds[c])) continue;
                    now.Add((t, c));
                }
            }
            foreach (var p in now)
                if (!_touching.Contains(p)) Tell(p, "OnTriggerEnter");
            foreach (var p in _touching)
                if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) Tell(p, "OnTriggerExit");
            _touching = now;
        }

        private static void Tell((Collider, Collider) p, string message)
        {
            p.Item1.gameObject.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
            if (p.Item2 != null) p.Item2.gameObject.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
        }
    }
}
