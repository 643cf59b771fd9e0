// Stand-in for the Unity engine's MonoBehaviour: a script component; messages, coroutines and Invoke run by EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        // Awake on first activation, then OnEnable when enabled.
        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineLoop.s_Behaviours.Add(this);
                EngineLoop.s_PendingStart.Add(this);
                EngineLoop.Send(this, "Awake");
            }
            if (m_Enabled && !m_Destroyed && gameObject.activeInHierarchy) EngineLoop.Send(this, "OnEnable");
        }

        internal override void EnabledChanged()
        {
            if (!m_Awoken || m_Destroyed || !gameObject.activeInHierarchy) return;
            EngineLoop.Send(this, m_Enabled ? "OnEnable" : "OnDisable");
        }

        internal void SendDestroyMessages(bool wasActive)
        {
            if (m_Destroyed || !m_Awoken) return;
            if (wasActive && m_Enabled) EngineLoop.Send(this, "OnDisable");
            EngineLoop.Send(this, "OnDestroy");
            StopAllCoroutines();
            CancelInvoke();
        }


        // Coroutines
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result;
            if (!EngineLoop.Call(this, methodName, value, out result) || !(result is IEnumerator))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)result, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = this, m_Routine = routine, m_Method = methodName };
            EngineLoop.s_Coroutines.Add(co);
            EngineLoop.Step(co);
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines) if (co.m_Owner == (object)this && co.m_Method == methodName) co.m_Done = true;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines) if (co.m_Owner == (object)this && co.m_Routine == routine) co.m_Done = true;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == (object)this) routine.m_Done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines) if (co.m_Owner == (object)this) co.m_Done = true;
        }

        // Delayed calls, in scaled time.
        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.Invocation { m_Owner = this, m_Method = methodName, m_At = Time.time + time, m_Rate = repeatRate });
        }
        public void CancelInvoke() { EngineLoop.s_Invokes.RemoveAll(i => i.m_Owner == (object)this); }
    }
}
