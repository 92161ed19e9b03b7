// Stand-in for the Unity engine: the host API (scenes, prefabs, the frame loop, quit / pause,
// reset) and the engine's lifecycle core (Awake / OnEnable / Start / Update / OnDisable / OnDestroy,
// deferred Destroy, messages, finding objects).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly HashSet<GameObject> all = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        internal static int building, prefabDepth, frame;

        // ---- host API ----

        // Every object made inside build() is a prefab asset: it never runs and is never found.
        public static GameObject MakePrefab(Func<GameObject> build)
        {
            prefabDepth++;
            try { return build(); }
            finally { prefabDepth--; }
        }

        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        public static bool QuitRequested { get; private set; }
        internal static void RequestQuit() => QuitRequested = true;
        public static void Quit() => Broadcast("OnApplicationQuit");
        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        /// <summary>
        /// Each frame here runs only Start, Update, coroutines and Invoke calls, then destroys and
        /// scene loads; unlike Unity, it never calls FixedUpdate or LateUpdate on any behaviour.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            RunStarts();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, "Update");
            StepCoroutines(false);
            RunInvokes();
            StepCoroutines(true);
            ProcessDestroys();
            ProcessLoads();
            Input.ClearFrame();
        }

        // Every object gone at once (no callbacks), everything registered dropped, time back to zero.
        public static void Reset()
        {
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            all.Clear(); roots.Clear(); behaviours.Clear(); pendingStart.Clear(); destroyQueue.Clear();
            coroutines.Clear(); invokes.Clear(); scenes.Clear(); pendingLoads.Clear();
            activeScene = -1;
            building = prefabDepth = frame = 0;
            QuitRequested = false;
            Object.ForgetDead();
            Time.Reset();
            Services.Reset();
        }

        // ---- lifecycle (rule 1) ----

        internal static void EnsureAwake(MonoBehaviour mb)
        {
            if (building > 0 || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                pendingStart.Add(mb);
                Call(mb, "Awake");
            }
            if (!mb.enabledState && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledState) return;
            mb.enabledState = false;
            Call(mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) ActivateTree(go);
            else if (was && !now) DeactivateTree(go);
        }

        // Awake (once) and OnEnable for every behaviour of the active objects of a hierarchy.
        internal static void ActivateTree(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb) EnsureAwake(mb);
            foreach (var t in go.tr.children.ToArray()) ActivateTree(t.go);
        }

        // OnDisable, and coroutines stop (rule 7).
        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb) { StopCoroutines(co => co.owner == mb); Disable(mb); }
            foreach (var t in go.tr.children.ToArray()) DeactivateTree(t.go);
        }

        static void RunStarts()
        {
            for (bool ran = true; ran;)
            {
                ran = false;
                foreach (var mb in pendingStart.ToArray())
                {
                    if (mb.destroyed) pendingStart.Remove(mb);
                    else if (mb.enabledState)
                    {
                        pendingStart.Remove(mb);
                        mb.started = ran = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        // ---- destroy (rule 4) ----

        internal static void QueueDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.now + Math.Max(0, t)));

        static void ProcessDestroys()
        {
            for (bool ran = true; ran;)
            {
                ran = false;
                foreach (var e in destroyQueue.ToArray())
                    if (e.due <= Time.now) { destroyQueue.Remove(e); DestroyNow(e.obj); ran = true; }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) DeactivateTree(go);
                    foreach (var mb in Tree(go).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToArray())
                        if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                    if (go.destroyed) return;
                    if (go.tr.parentT is not null) go.tr.parentT.children.Remove(go.tr); else roots.Remove(go);
                    foreach (var g in Tree(go).ToArray())
                    {
                        foreach (var c in g.comps) Forget(c);
                        g.destroyed = true;
                        all.Remove(g);
                    }
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        StopCoroutines(co => co.owner == m);
                        Disable(m);
                        if (m.awoken) Call(m, "OnDestroy");
                    }
                    c.go.comps.Remove(c);
                    Forget(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is not MonoBehaviour mb) return;
            behaviours.Remove(mb);
            pendingStart.Remove(mb);
            StopCoroutines(co => co.owner == mb);
            invokes.RemoveAll(i => i.owner == mb);
        }

        // ---- finding and messages ----

        internal static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var t in go.tr.children.ToArray())
                foreach (var g in Tree(t.go)) yield return g;
        }

        // Active objects of the loaded scenes (and DontDestroyOnLoad), in hierarchy order.
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (var r in roots.ToArray())
                foreach (var g in ActiveTree(r)) yield return g;
        }

        static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            if (!go.activeInHierarchy) yield break;
            yield return go;
            foreach (var t in go.tr.children.ToArray())
                foreach (var g in ActiveTree(t.go)) yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type) =>
            type.IsAssignableFrom(typeof(GameObject)) ? ActiveObjects()
            : ActiveObjects().SelectMany(g => g.comps.Where(type.IsInstanceOfType));

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var g in targets)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var mb in g.comps.OfType<MonoBehaviour>().ToArray())
                    received |= CallWithArgument(mb, name, value, value is not null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, name, args);
        }

        // ---- calling script methods by name, whatever their visibility ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t is not null && m is null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        // The method with one parameter (preferred when there is an argument, which it gets, or its
        // type's default) or with none; null when the target has neither.
        static (MethodInfo method, object[] args) Pick(object target, string name, object value, bool hasValue)
        {
            var one = FindMethod(target.GetType(), name, 1);
            var none = FindMethod(target.GetType(), name, 0);
            if (one is null || !hasValue && none is not null) return (none, Array.Empty<object>());
            var p = one.GetParameters()[0].ParameterType;
            return (one, new[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) });
        }

        // A message: exceptions are logged, as the engine does, and do not propagate.
        internal static bool CallWithArgument(object target, string name, object value, bool hasValue)
        {
            var (m, args) = Pick(target, name, value, hasValue);
            return m is not null && Invoke(target, m, args);
        }

        // A persistent UnityEvent listener: like a message, but its exceptions reach the caller.
        internal static void CallListener(object target, string name, object value, bool hasValue)
        {
            var (m, args) = Pick(target, name, value, hasValue);
            if (m is null) { Debug.LogError("UnityEvent: no method " + name + " on " + target); return; }
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static bool Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            return m is not null && Invoke(target, m, args);
        }

        static bool Invoke(object target, MethodInfo m, params object[] args)
        {
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { LogException(e); }
            return true;
        }

        /// <summary>
        /// Unity's Debug.LogException logs the exception with its whole stack trace; this stub logs
        /// one error line holding only the type name, the message and the first stack frame outside
        /// System, or the first frame when every frame is inside System.
        /// </summary>
        internal static void LogException(Exception e)
        {
            var at = (e.StackTrace ?? "").Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + (at.FirstOrDefault(s => !s.StartsWith("at System.")) ?? at.FirstOrDefault()));
        }
    }
}
