// Stand-in for the Unity engine's navigation (NavMesh, NavMeshAgent, NavMeshPath, NavMeshHit): the walkable
// area is open ground, so a path is the straight line to the target and the agent walks it at its speed;
// the colliders of the scene block NavMeshAgent.Raycast. Nothing is drawn.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;
        private bool _hasPath, _stopped;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool updateRotation { get; set; } = true;

        // Paths are found at once.
        public bool pathPending => false;

        public Vector3 destination
        {
            get => _hasPath ? _destination : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            return true;
        }

        // From where the agent stands to the destination.
        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (_hasPath) NavMesh.CalculatePath(transform.position, _destination, NavMesh.AllAreas, p);
                return p;
            }
        }

        public Vector3 steeringTarget => destination;

        public void Stop() { _stopped = true; }
        public void Resume() { _stopped = false; }

        // True when the straight line from the agent to the target meets a (non-trigger) collider of another object.
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            Vector3 from = transform.position + Vector3.up * (height * 0.5f), to = targetPosition + Vector3.up * (height * 0.5f);
            Vector3 d = to - from;
            hit = new NavMeshHit { position = targetPosition, distance = d.magnitude, normal = Vector3.up };
            foreach (RaycastHit h in Physics.RaycastAll(from, d, d.magnitude))
            {
                if (h.collider.isTrigger || h.transform.root == transform.root) continue;
                hit = new NavMeshHit { position = new Vector3(h.point.x, transform.position.y, h.point.z), distance = h.distance, normal = h.normal, hit = true };
                return true;
            }
            return false;
        }

        // One frame of walking: toward the destination at speed, turning at angularSpeed.
        internal void Tick(float dt)
        {
            if (!enabled || !gameObject.activeInHierarchy || !_hasPath || _stopped) return;
            Vector3 p = transform.position, d = _destination - p;
            float dist = d.magnitude, step = speed * dt;
            transform.position = dist <= step ? _destination : p + d / dist * step;
            Vector3 flat = new Vector3(d.x, 0f, d.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
            {
                Quaternion to = Quaternion.LookRotation(flat);
                float angle = Quaternion.Angle(transform.rotation, to);
                transform.rotation = angle <= angularSpeed * dt ? to : Quaternion.Slerp(transform.rotation, to, angularSpeed * dt / angle);
            }
        }
    }
}
