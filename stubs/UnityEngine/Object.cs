// Stand-in for the Unity engine: UnityEngine.Object (identity, the destroyed-equals-null rule,
// Destroy, Instantiate, FindObject(s)OfType, DontDestroyOnLoad).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        static readonly Dictionary<int, WeakReference<Object>> byId = new Dictionary<int, WeakReference<Object>>();
        int id;
        string objectName = "";
        internal bool destroyed;

        public Object() { Register(); }

        void Register() { id = ++nextId; byId[id] = new WeakReference<Object>(this); }

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        // A destroyed object compares equal to null (rule 4); its C# fields stay readable.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        internal static Object FindByInstanceID(int id) =>
            byId.TryGetValue(id, out var w) && w.TryGetTarget(out var o) ? o : null;

        internal static void ForgetDead()
        {
            foreach (var k in byId.Where(p => !p.Value.TryGetTarget(out var o) || o.destroyed).Select(p => p.Key).ToList())
                byId.Remove(k);
        }

        internal Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            c.Register();
            c.objectName = objectName + "(Clone)";
            return c;
        }

        // Destroy takes effect at the end of the frame, or after t seconds (rule 4).
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj is not null) Engine.QueueDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object's root is marked to survive loads here, while Unity only logs a
            // warning for an object that is not a root and marks nothing.
            if (go is not null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);

        // Active objects of the loaded scenes only; prefab assets are never found (rule 5).
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
    }
}
