// Stands in for Unity's Object.Instantiate: copies a hierarchy as Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        /// <summary>Public and [SerializeField] fields are copied (lists, arrays and [Serializable] classes
        /// deeply, UnityEvents with their persistent listeners only); references into the copied hierarchy
        /// point to the copies, others stay shared.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("Cannot instantiate " + original);
            var root = Build(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.name = source.name + "(Clone)";
            if (parent != null) { root.transform.m_Parent = parent; parent.children.Add(root.transform); }
            if (Application.isPlaying && root.activeInHierarchy) Engine.WakeAll(new[] { root });
            return (T)map[original];
        }

        static GameObject Build(GameObject source, Dictionary<Object, Object> map)
        {
            var go = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.m_Active = source.m_Active;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var t = Build(child.gameObject, map).transform;
                t.m_Parent = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) && TryCopy(f.GetValue(source), f.FieldType, map, out var v))
                        f.SetValue(target, v);
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            switch (value)
            {
                // A null field stays null in the copy here; Unity's serializer gives fresh empty
                // instances for null lists, arrays and [Serializable] class fields.
                case null: return !typeof(Delegate).IsAssignableFrom(type);
                case Object o: copy = map.TryGetValue(o, out var m) ? m : o; return true;
                case string or ValueType: return true;
                case Delegate: return false;
                case UnityEventBase e: copy = e.ClonePersistent(x => map.TryGetValue(x, out var n) ? n : x); return true;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (TryCopy(a.GetValue(i), arr.GetType().GetElementType(), map, out var e1)) arr.SetValue(e1, i);
                    copy = arr; return true;
                case IList list when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                    var l = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        if (TryCopy(item, type.GetGenericArguments()[0], map, out var e2)) l.Add(e2);
                    copy = l; return true;
            }
            if (!value.GetType().IsDefined(typeof(SerializableAttribute), false) || value is IDictionary) return false;
            copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return true;
        }
    }
}
