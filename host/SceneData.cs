// The player's part of what the engine did on loading a scene: it fills the objects' serialized
// fields from the plain JSON in data/, and fills the reference fields that prefab data would have set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Player
{
    public static class SceneData
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static JsonElement ReadJson(string name)
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(Engine.DataPath, name))).RootElement;
        }

        /// <summary>The serialized fields of a type and its bases: public ones and [SerializeField] ones.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
                }
            }
        }

        /// <summary>Loads a master asset: the type's serialized fields from data/TYPE.json, then OnEnable as the engine does on load.</summary>
        public static T LoadAsset<T>() where T : ScriptableObject
        {
            T asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = typeof(T).Name;
            Fill(asset, ReadJson(typeof(T).Name + ".json"));
            InitSerializable(asset);
            typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(asset, null);
            return asset;
        }

        /// <summary>The prefab whose objects a component field names, while one is filled.</summary>
        public static GameObject PrefabRoot;

        /// <summary>Sets the fields named in the JSON object on the target.</summary>
        public static void Fill(object target, JsonElement json)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                FieldInfo f = SerializedFields(target.GetType()).FirstOrDefault(x => x.Name == p.Name);
                if (f == null) throw new InvalidDataException(target.GetType().Name + " has no field " + p.Name);
                f.SetValue(target, Convert(p.Value, f.FieldType, f.GetValue(target)));
            }
        }

        static object Convert(JsonElement v, Type type, object current)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.ToString(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                return typeof(Component).IsAssignableFrom(type) ? NamedComponent(v.GetString(), type) : Resources.Load(v.GetString(), type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, element, null));
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            object obj = current ?? Activator.CreateInstance(type, true);
            Fill(obj, v);
            return obj;
        }

        static bool IsSerializableValue(Type t)
        {
            return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                || (t.IsClass && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));
        }

        /// <summary>As the engine's deserializer does: serialized lists, arrays and [Serializable] class fields are never null.</summary>
        public static void InitSerializable(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || !IsSerializableValue(f.FieldType)) continue;
                if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>
        /// The one rule for the reference fields the missing prefab data would have set: a component of
        /// that type already in the prefab (first on the object holding the field or above it), else a
        /// new child object named after the field. It goes on down to the components it adds, and into
        /// [Serializable] values and list elements.
        /// </summary>
        public static void FillReferences(GameObject root, Func<Type, UnityEngine.Object> shared)
        {
            var done = new HashSet<object>();
            var existing = new List<Component>(root.GetComponentsInChildren<Component>(true));
            var pending = new Queue<object>(existing);
            while (pending.Count > 0)
            {
                object target = pending.Dequeue();
                if (!done.Add(target)) continue;
                InitSerializable(target);
                GameObject holder = target is Component ? ((Component)target).gameObject : root;
                foreach (FieldInfo f in SerializedFields(target.GetType()))
                {
                    object value = f.GetValue(target);
                    if ((value as UnityEngine.Object) != null) continue;
                    UnityEngine.Object scene_object = shared(f.FieldType);
                    if (scene_object != null)
                    {
                        f.SetValue(target, scene_object);
                    }
                    else if (typeof(Component).IsAssignableFrom(f.FieldType))
                    {
                        // A list item is a prefab of its own, as in the engine: its references stay inside it.
                        Component item = InParents(holder, typeof(DRANETECListItem));
                        Component found = InParents(holder, f.FieldType, item) ?? existing.FirstOrDefault(c => c != null && f.FieldType.IsInstanceOfType(c) && (item == null || c.transform.IsChildOf(item.transform)));
                        if (found == null)
                        {
                            GameObject go = NewChild(holder, f.Name);
                            AddComponent(go, f.FieldType);
                            found = go.GetComponent(f.FieldType);
                            foreach (Component c in go.GetComponents<Component>()) pending.Enqueue(c);
                        }
                        f.SetValue(target, found);
                    }
                    else if (f.FieldType == typeof(GameObject))
                    {
                        f.SetValue(target, NewChild(holder, f.Name));
                    }
                    else if (value is IList list)
                    {
                        foreach (object e in list) if (e != null && !(e is UnityEngine.Object) && IsSerializableValue(e.GetType())) pending.Enqueue(e);
                    }
                    else if (value != null && IsSerializableValue(f.FieldType)) pending.Enqueue(value);
                }
            }
        }

        static Component InParents(GameObject go, Type type, Component top = null)
        {
            for (Transform t = go.transform; t != null; t = top != null && t == top.transform ? null : t.parent)
                if (t.GetComponent(type) != null) return t.GetComponent(type);
            return null;
        }

        /// <summary>The component of that type on the prefab's object of that name ("name:Type" for a subclass, "name/child" for its child), added where missing.</summary>
        public static Component NamedComponent(string name, Type type)
        {
            // "object:Type" names a subclass of the field's type.
            string[] typed = name.Split(':');
            if (typed.Length > 1)
            {
                name = typed[0];
                type = typeof(GameRoot).Assembly.GetType(typed[1]);
            }
            // "object/child" names a child of that object, added where missing.
            string[] path = name.Split('/');
            Transform t = PrefabRoot.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == path[0]);
            GameObject go = t != null ? t.gameObject : NewChild(PrefabRoot, path[0]);
            foreach (string child in path.Skip(1))
                go = go.transform.Find(child) != null ? go.transform.Find(child).gameObject : NewChild(go, child);
            return go.GetComponent(type) ?? AddComponent(go, type);
        }

        static GameObject NewChild(GameObject root, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = root.transform;
            return go;
        }

        /// <summary>Adds a component, with a concrete layout first where the type asks for the layout base.</summary>
        public static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 == typeof(DRANETECLayoutBase) && go.GetComponent<DRANETECLayoutBase>() == null)
                {
                    go.AddComponent<UIPanel>();
                    go.AddComponent<DRANETECPanelLayout>();
                }
            }
            if (type.IsAbstract) return null;
            return go.AddComponent(type);
        }
    }
}
