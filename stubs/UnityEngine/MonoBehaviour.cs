// Stand-in for the Unity engine: Behaviour and MonoBehaviour (coroutines, Invoke /
// InvokeRepeating / CancelInvoke, print) and the engine's coroutine and invoke schedulers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        /// <summary>
        /// Only the game object's activity is checked here, while in Unity the value is also false
        /// when the behaviour itself is disabled.
        /// </summary>
        public bool isActiveAndEnabled => go is not null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started; // enabledState: OnEnable ran and OnDisable has not

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        /// <summary>
        /// A repeat rate of zero or less gives a single call here, while Unity rejects a repeat
        /// rate that small with an error.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int yieldFrame;
        internal bool done;
    }

    public static partial class Engine
    {
        internal sealed class InvokeEntry { internal MonoBehaviour owner; internal string method; internal double due; internal float rate; }
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        // Rule 7: runs to the first yield at once.
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine is null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            return Run(mb, routine);
        }

        static Coroutine Run(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more || co.done) { co.done = true; coroutines.Remove(co); return; }
            var y = co.routine.Current;
            co.yieldFrame = frame;
            if (y is IEnumerator nested) y = Run(co.owner, nested);
            co.wait = y;
        }

        static bool Ready(Coroutine co)
        {
            try
            {
                return co.wait switch
                {
                    WaitForEndOfFrame => false,
                    CustomYieldInstruction c => !c.keepWaiting,
                    AsyncOperation a => a.isDone,
                    Coroutine c => c.done,
                    _ => frame > co.yieldFrame, // null and anything else: the next frame
                };
            }
            catch (Exception e) { LogException(e); return true; }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && (endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co))) Step(co);
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var co in coroutines.Where(c => match(c))) co.done = true;
            coroutines.RemoveAll(match);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (FindMethod(mb.GetType(), method, 0) is null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time.now + time, rate = rate });
        }

        // Invokes keep running while the object is inactive or the behaviour disabled; destroy cancels them.
        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || Time.now < e.due) continue;
                if (e.rate > 0) e.due += e.rate; else invokes.Remove(e);
                Call(e.owner, e.method);
            }
        }
    }
}
