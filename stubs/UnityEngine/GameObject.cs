// Stand-in for the Unity engine: GameObject and Component (activation, tags, components, the
// GetComponent family and SendMessage / SendMessageUpwards / BroadcastMessage).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's SendMessageOptions also has DontRequireReceiver; this stub defines only
    /// RequireReceiver, so every message sent through it logs an error when nothing receives it.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>(); // comps[0] is the transform
        internal Transform tr;
        internal bool self = true, isPrefab, dontDestroy;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, (Type[])null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefab = Engine.prefabDepth > 0;
            var tt = components?.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            tr = (Transform)Activator.CreateInstance(tt, true);
            tr.go = this;
            comps.Add(tr);
            Engine.all.Add(this);
            if (!isPrefab) Engine.roots.Add(this);
            if (components != null)
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => self;
        // Prefab assets are never active in the hierarchy: they never run.
        public bool activeInHierarchy => !isPrefab && !destroyed && self && (tr.parentT is null || tr.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            Engine.ActivationChanged(this, was);
        }

        /// <summary>
        /// Unity throws when the tag set is not defined in the tag list; this stub stores any
        /// string, so an unknown tag is accepted here.
        /// </summary>
        public string tag { get => tagName; set => tagName = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !isPrefab)
            {
                Engine.behaviours.Add(mb);
                Engine.EnsureAwake(mb);
            }
            return c;
        }

        // Adding a RectTransform replaces the Transform, as in the engine.
        Component ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(tr)) return tr;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = this;
            t.TakeOver(tr);
            tr.destroyed = true;
            comps[0] = tr = t;
            return t;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);

        // Rule 5: the object itself, then only children whose own active flag is set.
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type) => InParents(type).FirstOrDefault();

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            foreach (var c in comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            foreach (var child in tr.children.ToArray())
                if (includeInactive || child.go.self)
                    foreach (var c in child.go.InChildren(type, includeInactive)) yield return c;
        }

        IEnumerable<Component> InParents(Type type)
        {
            for (var t = tr; t is not null; t = t.parentT)
                foreach (var c in t.go.comps.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
        }

        // Active objects only (rule 5).
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// Unity throws for a tag that is not defined; this stub just finds no objects, so
        /// FindGameObjectWithTag gives null and FindGameObjectsWithTag an empty array.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.ActiveObjects().Where(g => g.tagName == tag).ToArray();

        // Rule 6: any visibility, no argument or one; RequireReceiver (the default) logs an error.
        public void SendMessage(string methodName, object value, SendMessageOptions options) =>
            Engine.Send(new[] { this }, methodName, value, options);

        public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            var list = new List<GameObject>();
            for (var t = tr; t is not null; t = t.parentT) list.Add(t.go);
            Engine.Send(list, methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) =>
            Engine.Send(Engine.Tree(this).ToList(), methodName, value, options);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName) => go.SendMessageUpwards(methodName);
        public void BroadcastMessage(string methodName, object value) => go.BroadcastMessage(methodName, value);
    }
}
