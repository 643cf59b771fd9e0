// Stand-in for the Unity engine's object copying (Object.Instantiate): copies a GameObject tree and its
// components' serialized fields, pointing references inside the tree at the copies, then wakes the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Instantiation
    {
        static readonly object Skip = new object();

        internal static Dictionary<Object, Object> CopyTree(GameObject src, Vector3 position, Quaternion rotation, bool place)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject.s_Suspend++;
            GameObject root;
            try
            {
                root = CopyObject(src, null, map, pairs);
                root.name = src.name + "(Clone)";
                root.transform.m_LocalPosition = place ? position : src.transform.position;
                root.transform.m_LocalRotation = place ? rotation : src.transform.rotation;
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            }
            finally { GameObject.s_Suspend--; }
            foreach (GameObject g in root.Tree())
                if (g.activeInHierarchy) g.ActivityChanged(true);
            return map;
        }

        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component nc = dst.AddComponentInternal(c.GetType(), false);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_Children) CopyObject(child.gameObject, dt, map, pairs);
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).m_Enabled = b.m_Enabled;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Namespace == "UnityEngine";
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType) { f.SetValue(dst, Remap(f.GetValue(src), map)); continue; }
                    if (!IsSerialized(f)) continue;
                    object v = CopyValue(f.GetValue(src), f.FieldType, map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            Object mapped;
            return o is not null && map.TryGetValue(o, out mapped) ? mapped : v;
        }

        // A copy of a field's value as the engine's serializer would make it, or Skip for what it doesn't keep.
        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(declared)) return Remap(v, map);
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string)) return v;
            if (typeof(Delegate).IsAssignableFrom(declared) || declared.IsInterface || declared == typeof(object) || depth > 7) return Skip;
            if (declared.IsValueType) return v;
            // A null array, list or class value stays null in the copy in this stub. Unity's
            // serializer, which Instantiate goes through, brings such a field back as an empty
            // array or list, or as a new instance of the declared class.
            if (v == null) return null;
            if (declared.IsArray)
            {
                Type et = declared.GetElementType();
                Array src = (Array)v, dst = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e = CopyValue(src.GetValue(i), et, map, depth + 1);
                    if (e == Skip) return Skip;
                    dst.SetValue(e, i);
                }
                return dst;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = declared.GetGenericArguments()[0];
                IList dst = (IList)Activator.CreateInstance(declared);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, et, map, depth + 1);
                    if (e == Skip) return Skip;
                    dst.Add(e);
                }
                return dst;
            }
            // The copy keeps the value's runtime type in this stub. Unity's serializer, without
            // SerializeReference, rebuilds the field as its declared type, so a derived instance
            // comes back as the declared class.
            Type type = v.GetType();
            if (!type.IsSerializable || type.IsAbstract || (type.Namespace ?? "").StartsWith("System")) return Skip;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object e = IsSerialized(f) ? CopyValue(f.GetValue(v), f.FieldType, map, depth + 1) : Skip;
                    if (e != Skip) f.SetValue(copy, e);
                }
            return copy;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
