// Stand-in only (no such type in the Unity engine): runs the engine's own per-frame work from the player loop —
// the physics step (bodies, triggers) each fixed step, the navigation agents each frame, then the animations.
// It is a hidden script on a hidden object that survives level loads, made when the first such part appears.
namespace UnityEngine
{
    internal sealed class EngineParts : MonoBehaviour
    {
        private static EngineParts s_Driver;

        internal static void Ensure()
        {
            if (s_Driver != null || GameObject.s_BuildingTemplate > 0) return;
            var go = new GameObject("EngineStandIn") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            s_Driver = (EngineParts)go.AddComponentInternal(typeof(EngineParts), false);
            s_Driver.Activate();
        }

        private void FixedUpdate() { PhysicsStep.Run(Time.fixedDeltaTime); }

        private void Update()
        {
            foreach (Object o in FindObjectsOfType(typeof(NavMeshAgent))) ((NavMeshAgent)o).Tick(Time.deltaTime);
        }

        private void LateUpdate()
        {
            foreach (Object o in FindObjectsOfType(typeof(Animation))) ((Animation)o).Tick();
        }
    }
}
