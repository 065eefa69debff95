// Stand-in for the game engine's Instantiate (UnityEngine): copies a hierarchy with new component
// instances, copying public and [SerializeField] fields and remapping references into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Implements Object.Instantiate.</summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            if (original is GameObject || original is Component)
            {
                GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
                GameObject copy = CopyTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                }
                if (parent != null) copy.transform.SetParent(parent, false);
                Host.WakeCopy(copy);
                return map[original];
            }
            var o = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, o, map, 0);
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType()) { tag = src.tag, layer = src.layer };
            go.m_active = src.m_active;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform t in src.transform.children)
            {
                GameObject child = CopyTree(t.gameObject, map);
                child.transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Copies public and [SerializeField] instance fields declared below Object.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out Object m) ? m : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            // Here a public or [SerializeField] field of any other reference type, such as a
            // Dictionary or a class without [Serializable], is shared between the original and the
            // copy. Unity does not serialize such fields, so its clone keeps whatever value its
            // own field initializer gives.
            return v;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var list = new List<FieldInfo>();
            const BindingFlags b = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(b))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }
    }
}
