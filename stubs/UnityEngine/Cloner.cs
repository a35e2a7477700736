// Stand-in of the Unity engine (UnityEngine): Instantiate's copy of an object tree, with references inside the tree pointed at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// Copies every instance field (private ones and those of base classes; not [NonSerialized] or readonly ones):
    /// UnityEngine.Object references into the copied tree go to the clones, others stay; arrays and List<T> are
    /// new collections copied the same way; [Serializable] plain classes are deep-copied; values and strings as is.
    /// Other fields (dictionaries, delegates, iterators...), which Unity does not serialize, keep the clone's own value.
    internal static class Cloner
    {
        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        static readonly object Keep = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object) };

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(new RefEq());
            var srcRoot = original as GameObject ?? (original as Component)?.go;
            if (srcRoot == null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneTree(srcRoot, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            root.name = srcRoot.name + "(Clone)";
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            Engine.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false) { active = src.active, tag = src.tag, layer = src.layer };
            map[src] = g;
            map[src.transform] = g.transform;
            Transform s = src.transform, t = g.transform;
            if (parent == null) { t.localPosition = s.position; t.localRotation = s.rotation; }
            else { t.parentT = parent; parent.children.Add(t); t.localPosition = s.localPosition; t.localRotation = s.localRotation; }
            t.localScale = s.localScale;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)New(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in s.children) CloneTree(child.go, t, map);
            return g;
        }

        static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized));
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                var v = Copy(f.GetValue(src), map);
                if (v != Keep) f.SetValue(dst, v);
            }
        }

        static bool IsPlainClass(Type t) =>
            t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
            && !(t.Namespace ?? "").StartsWith("System");

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
            var t = v.GetType();
            if (v is string || t.IsValueType) return v;
            // Shared and cyclic references among plain objects, arrays and lists keep pointing at
            // a single copy. Unity serializes plain classes by value, so each such reference gets
            // its own copy there.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), map); copy.SetValue(e == Keep ? a.GetValue(i) : e, i); }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (var item in (IList)v) { var e = Copy(item, map); copy.Add(e == Keep ? item : e); }
                return copy;
            }
            if (IsPlainClass(t))
            {
                var copy = New(t);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return Keep;
        }
    }
}
