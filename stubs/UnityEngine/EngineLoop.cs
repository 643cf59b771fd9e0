// Stand-in only (no such type in the Unity engine): the player loop that the host and tests drive, frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Length of one frame in unscaled seconds.
        public static float FixedStep = 1f / 30f;
        // Scenes by name: each builds the scene's root objects when Application.LoadLevel asks for it. Kept by Reset.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        // Set once the application has been told to quit.
        public static bool HasQuit { get; private set; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static bool s_InFrame;
        internal static string s_PendingLevel;

        internal sealed class Invocation
        {
            internal MonoBehaviour m_Owner;
            internal string m_Method;
            internal float m_At;
            internal float m_Rate;
        }

        const int PhaseUpdate = 0, PhaseEndOfFrame = 1, PhaseFixed = 2;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            s_InFrame = true;
            Input.NextFrame();
            // Each frame advances the clock by exactly FixedStep, whatever real time has passed,
            // unlike Unity, which advances by the measured frame time. So with FixedStep at 1/30,
            // thirty Frame calls always move Time.time by one second, and the fixed-step loop
            // below runs as often as that fixed clock allows.
            Time.Advance(FixedStep);
            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                SendAll("FixedUpdate");
                PhysicsStep.Run(Time.fixedDeltaTime);
                RunCoroutines(PhaseFixed);
                Time.s_InFixedStep = false;
            }
            SendAll("Update");
            RunCoroutines(PhaseUpdate);
            RunInvokes();
            // The engine's own work between the scripts' Update and LateUpdate: the agents walk, the animations play.
            foreach (Object o in Object.FindObjectsOfType(typeof(NavMeshAgent))) ((NavMeshAgent)o).Tick(Time.deltaTime);
            foreach (Object o in Object.FindObjectsOfType(typeof(Animation))) ((Animation)o).Tick();
            SendAll("LateUpdate");
            foreach (Camera camera in Camera.allCameras) Render(camera);
            RunCoroutines(PhaseEndOfFrame);
            RunDestroys();
            s_InFrame = false;
            if (s_PendingLevel != null) { string level = s_PendingLevel; s_PendingLevel = null; LoadLevelNow(level); }
        }

        static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy; }

        static void RunStarts()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (MonoBehaviour mb in s_PendingStart.ToArray())
                {
                    if (mb.m_Destroyed) { s_PendingStart.Remove(mb); continue; }
                    if (!Runs(mb)) continue;
                    s_PendingStart.Remove(mb);
                    mb.m_Started = true;
                    Send(mb, "Start");
                    progress = true;
                }
            }
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && Runs(mb)) Send(mb, message);
        }

        // A camera draws (by depth, after LateUpdate): the scripts on its object get OnPreRender before and
        // OnPostRender after.
        static void Render(Camera camera)
        {
            foreach (MonoBehaviour mb in camera.GetComponents<MonoBehaviour>())
                if (mb.m_Started && Runs(mb)) Send(mb, "OnPreRender");
            camera.Render();
            foreach (MonoBehaviour mb in camera.GetComponents<MonoBehaviour>())
                if (mb.m_Started && Runs(mb)) Send(mb, "OnPostRender");
        }

        static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Phase != phase) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
                if (phase == PhaseUpdate && (co.m_Frame == Time.frameCount || Time.time < co.m_ResumeAt)) continue;
                if (co.m_WaitCoroutine != null && !co.m_WaitCoroutine.m_Done) continue;
                if (co.m_WaitOperation != null && !co.m_WaitOperation.isDone) continue;
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // Runs a coroutine to its next yield and records what it waits for.
        internal static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.m_Done)
            {
                co.m_Done = true;
                // A routine that waits on this one goes on in the same frame, as in the engine.
                foreach (Coroutine waiter in s_Coroutines.ToArray())
                    if (waiter.m_WaitCoroutine == co && !waiter.m_Done) { waiter.m_WaitCoroutine = null; Step(waiter); }
                return;
            }
            object y = co.m_Routine.Current;
            co.m_Phase = y is WaitForEndOfFrame ? PhaseEndOfFrame : (y is WaitForFixedUpdate ? PhaseFixed : PhaseUpdate);
            co.m_Frame = Time.frameCount;
            co.m_ResumeAt = y is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
            co.m_WaitOperation = y as AsyncOperation;
            co.m_WaitCoroutine = y as Coroutine;
            if (y is IEnumerator nested)
            {
                co.m_WaitCoroutine = new Coroutine { m_Owner = co.m_Owner, m_Routine = nested };
                s_Coroutines.Add(co.m_WaitCoroutine);
                Step(co.m_WaitCoroutine);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (Time.time < inv.m_At || !s_Invokes.Contains(inv)) continue;
                if (inv.m_Owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (inv.m_Rate < 0f) s_Invokes.Remove(inv); else inv.m_At += inv.m_Rate > 0f ? inv.m_Rate : Time.deltaTime;
                object ignored;
                if (!Call(inv.m_Owner, inv.m_Method, null, out ignored))
                    Debug.LogError("Trying to Invoke method: " + inv.m_Owner.GetType().Name + "." + inv.m_Method + " couldn't be called.");
            }
        }

        static void RunDestroys()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (KeyValuePair<Object, float> d in s_PendingDestroy.ToArray())
                {
                    if (d.Value > Time.time) continue;
                    s_PendingDestroy.Remove(d);
                    if (d.Key) d.Key.DestroyNow();
                    any = true;
                }
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // Level loading (Application.LoadLevel): at the end of the frame, or at once between frames.
        internal static void RequestLoad(string level)
        {
            if (!Scenes.ContainsKey(level))
            {
                Debug.LogError("Level '" + level + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (s_InFrame) s_PendingLevel = level; else LoadLevelNow(level);
        }

        static void LoadLevelNow(string level)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_KeepOnLoad) go.DestroyNow();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Application.loadedLevelName = level;
            Scenes[level]();
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (Runs(mb)) Send(mb, "OnApplicationPause", paused, false);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (Runs(mb)) Send(mb, "OnApplicationQuit");
            // Quitting in this stub only sends OnApplicationQuit and sets HasQuit. Nothing is
            // destroyed, and Frame still runs if the host calls it, unlike Unity's
            // Application.Quit, which ends the player.
            HasQuit = true;
        }

        // Destroys every object and puts the engine's static state back to its start (for tests).
        public static void Reset()
        {
            // A destroy message may make new objects (a popup opened from OnDestroy): those are destroyed too, so that
            // nothing of this world is left alive once the list is cleared.
            for (int pass = 0; pass < 10 && s_Objects.Exists(go => !go.m_Destroyed); pass++)
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && (go.transform.m_Parent == null || pass > 0)) go.DestroyNow();
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingLevel = null;
            s_InFrame = false;
            HasQuit = false;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Resources.s_Cache.Clear();
            // The rest of the engine's global state, as a new run of the player starts it.
            Shader.Reset();
            PhysicsStep.Reset();
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            RenderSettings.fog = false;
            RenderSettings.skybox = null;
            RenderTexture.active = null;
            Gizmos.color = Color.white;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        // Engine messages, found by name at any access level and cached per type.
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
            s_Methods[key] = found;
            return found;
        }

        // Calls a method by name with an optional argument; false when the type has none.
        internal static bool Call(MonoBehaviour mb, string name, object value, out object result)
        {
            result = null;
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
            }
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static bool Send(MonoBehaviour mb, string name) { return Send(mb, name, null, false); }
        // A returned IEnumerator (Start, a message receiver) runs as a coroutine, as in the engine.
        internal static bool Send(MonoBehaviour mb, string name, object value, bool startsCoroutine)
        {
            object result;
            if (!Call(mb, name, value, out result)) return false;
            if (result is IEnumerator routine && (startsCoroutine || name == "Start") && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
            return true;
        }

        // A type of the loaded assemblies by name (plain or full).
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            Type found;
            if (!s_Types.TryGetValue(name, out found)) s_Types[name] = found = SearchType(name);
            return found;
        }
        static Type SearchType(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null) return t;
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types) if (t != null && t.Name == name) return t;
            }
            return null;
        }
    }
}
