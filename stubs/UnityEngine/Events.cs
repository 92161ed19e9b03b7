// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction).
// Persistent listeners (what a scene wires) are serialized, so Instantiate copies and remaps their
// targets; runtime listeners (AddListener) are not.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

        // A method of the target by name, any visibility: with one parameter it gets the event's
        // argument, with none it gets nothing.
        public void AddPersistentListener(Object target, string methodName) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        protected void InvokePersistent(object arg, bool hasArg)
        {
            foreach (var call in persistentCalls.ToArray())
                if (call.target) Engine.CallListener(call.target, call.methodName, arg, hasArg);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveAllListeners() => runtime.Clear();

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (var call in runtime.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(arg0, true);
    }
}
