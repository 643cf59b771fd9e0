// Stand-in for the Unity engine's GameObject: components, active state, tag and layer, Find, messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        // While above zero, new GameObjects are asset templates (loaded prefabs) kept out of the scene.
        internal static int s_BuildingTemplate;
        // While above zero, AddComponent does not wake components (Instantiate wakes the whole copy at the end).
        internal static int s_Suspend;

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Template;
        internal bool m_KeepOnLoad;
        string m_Tag = "Untagged";
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Template = s_BuildingTemplate > 0;
            m_Transform = (Transform)AddComponentInternal(typeof(Transform), false);
            if (!m_Template) EngineLoop.s_Objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored as the tag, while Unity accepts only tags defined in the project
        /// and rejects any other with an error.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Any int is kept as the layer, while Unity accepts only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }
        // Active in its own tree, scene or template alike.
        internal bool activeInTree { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInTree); } }
        public bool activeInHierarchy { get { return !m_Template && !m_Destroyed && activeInTree; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf != value) ChangeActivity(() => m_ActiveSelf = value);
        }
        public void SetActiveRecursively(bool state)
        {
            ChangeActivity(() => { foreach (GameObject g in Tree()) g.m_ActiveSelf = state; });
        }

        internal List<GameObject> Tree()
        {
            List<GameObject> list = new List<GameObject>();
            Collect(list);
            return list;
        }
        void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform t in m_Transform.m_Children) t.gameObject.Collect(list);
        }

        // Runs a change of activity (active flag or parent) and sends the messages it causes.
        internal void ChangeActivity(Action change)
        {
            List<GameObject> tree = Tree();
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
            change();
            for (int i = 0; i < tree.Count; i++)
                if (tree[i].activeInHierarchy != before[i]) tree[i].ActivityChanged(before[i] == false);
        }

        internal void ActivityChanged(bool nowActive)
        {
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                if (nowActive) mb.Activate();
                else
                {
                    if (mb.m_Awoken && mb.enabled) EngineLoop.Send(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            List<GameObject> tree = Tree();
            foreach (GameObject g in tree)
            {
                bool wasActive = g.activeInHierarchy;
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) mb.SendDestroyMessages(wasActive);
            }
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                EngineLoop.s_Objects.Remove(g);
            }
            if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            string first = rooted ? parts[1] : parts[0];
            string rest = string.Join("/", parts, rooted ? 2 : 1, parts.Length - (rooted ? 2 : 1));
            foreach (GameObject go in EngineLoop.s_Objects)
            {
                if (go.name != first || !go.activeInHierarchy || (rooted && go.m_Transform.m_Parent != null)) continue;
                if (rest.Length == 0) return go;
                Transform t = go.m_Transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// Nothing stops a second Transform or another copy of a component the object may hold only
        /// once, and an abstract or non-Component type makes the reflection calls throw; Unity
        /// refuses these cases, logs an error and returns null.
        /// </summary>
        public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }
        public Component AddComponent(string className)
        {
            Type t = EngineLoop.FindType(className);
            if (t == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
            return AddComponent(t);
        }

        internal Component AddComponentInternal(Type type, bool required)
        {
            if (required)
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            // As the engine's serializer does, a serialized field of a [Serializable] class type is never null, and a
            // serialized array or List is empty.
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) != null || !Instantiation.IsSerialized(f)) continue;
                    else if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1)
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    else if (f.FieldType.IsClass && !f.FieldType.IsAbstract && f.FieldType.IsSerializable && !typeof(Object).IsAssignableFrom(f.FieldType)
                        && !(f.FieldType.Namespace ?? "").StartsWith("System") && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
            m_Components.Add(c);
            if (c is MonoBehaviour mb && s_Suspend == 0 && activeInHierarchy) mb.Activate();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default(T);
        }
        public Component[] GetComponents(Type type)
        {
            return m_Components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (GameObject g in Tree())
                if (g.activeInTree) { Component c = g.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            foreach (GameObject g in Tree())
                if (includeInactive || g.activeInTree) list.AddRange(g.GetComponents(type));
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (t.gameObject.activeInTree) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        // Messages
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(new[] { this }, methodName, value, options);
        }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent) chain.Add(t.gameObject);
            Deliver(chain, methodName, value, options);
        }

        static void Deliver(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in targets)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && EngineLoop.Send(mb, methodName, value, true)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver && targets.Count > 0)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
