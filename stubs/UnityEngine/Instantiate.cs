// Stand-in for the Unity engine: Instantiate's deep copy (rule 3). The whole hierarchy is copied
// (names, tags, active flags, local transforms, sibling order, components) and component fields
// are copied as the engine serializes them; references into the copied hierarchy are remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            // Unity's Instantiate throws an ArgumentException for a null or destroyed original;
            // this stub only logs the error and returns null, so the caller goes on running.
            if (original is null || original.destroyed)
            {
                Debug.LogError("The Object you want to instantiate is null.");
                return null;
            }
            if (original is not GameObject && original is not Component) return original.CloneAsset();
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root;
            Engine.building++; // the copy is made and wired first; it wakes up afterwards
            try
            {
                root = CopyTree(srcGo, map, pairs);
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map, 0);
                root.name = srcGo.name + "(Clone)";
                var t = root.tr;
                if (parent is null || worldPositionStays) { t.localPosition = srcGo.tr.position; t.localRotation = srcGo.tr.rotation; }
                if (parent is not null) t.SetParent(parent, worldPositionStays);
            }
            finally { Engine.building--; }
            Engine.ActivateTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, src.tr.GetType()) { tag = src.tag };
            dst.self = src.self;
            map[src] = dst;
            map[src.tr] = dst.tr;
            pairs.Add((src.tr, dst.tr));
            foreach (var c in src.comps.Skip(1))
            {
                var d = dst.AddComponent(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.tr.children)
            {
                var copy = CopyTree(child.go, map, pairs).tr;
                copy.SetParent(dst.tr, false);
            }
            dst.tr.localPosition = src.tr.localPosition;
            dst.tr.localRotation = src.tr.localRotation;
            dst.tr.localScale = src.tr.localScale;
            return dst;
        }

        // ---- the serializer's rules ----

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> engineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        // Public and [SerializeField] instance fields, not [NonSerialized] or readonly, of a serializable
        // type, base class first; never properties or events (an event's field is private). JsonUtility
        // follows the same rules.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t is not null && t != typeof(object) && !engineBases.Contains(t); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                                && IsSerializable(f.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            var e = ElementType(t);
            if (e is not null) return ElementType(e) is null && IsSerializable(e);
            if (t.IsArray || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return false;
            var ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || ns.StartsWith("UnityEngine");
        }

        // The element type of a one-dimensional array or a List<T>, else null.
        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        // Engine objects are remapped into the copy (others stay); [Serializable] classes, lists and
        // arrays are new copies; structs are copied by value.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null string, list, array or [Serializable] class field stays null in the clone
                // here, while Unity's serializer gives the copy an empty string, an empty
                // collection or a new instance with default fields.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
            }
            // The copy takes the value's runtime type, so a subclass instance in a base-class
            // field stays a subclass; Unity serializes plain fields by their declared type and
            // copies only the base part.
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth));
                return list;
            }
            if (t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine")) return v;
            if (depth >= 10) return t.IsValueType ? v : null; // the engine's nesting limit
            var copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(v)
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is not null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
