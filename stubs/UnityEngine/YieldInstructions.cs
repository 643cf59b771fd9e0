// Stand-in for the Unity engine's yield instructions and AsyncOperation, run by EngineLoop's coroutine scheduler.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Method;
        internal bool m_Done;
        // What the routine waits for: its phase, the frame it yielded in, a time, a coroutine or an operation.
        internal int m_Phase;
        internal int m_Frame;
        internal float m_ResumeAt;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;
    }

    // Stand-in for the engine's base of handles that live inside a component (AnimationState).
    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists) { return !ReferenceEquals(exists, null); }
    }
}
