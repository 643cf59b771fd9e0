// Stand-in for the Unity engine's shortcut properties (renderer, animation, collider, ...): the first such component.
namespace UnityEngine
{
    public partial class Component
    {
        public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }
        public Animation animation { get { return m_GameObject.GetComponent<Animation>(); } }
        public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return m_GameObject.GetComponent<Rigidbody>(); } }
        public Camera camera { get { return m_GameObject.GetComponent<Camera>(); } }
        public Light light { get { return m_GameObject.GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return m_GameObject.GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return m_GameObject.GetComponent<ParticleEmitter>(); } }
    }

    public sealed partial class GameObject
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }
}
