// Stand-in for UnityEngine.Events: UnityAction and UnityEvent. Persistent calls are those the scene set up (AddPersistentListener).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract int GetPersistentEventCount();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Persistent calls are plain delegates here, while Unity stores them as serialized target
        /// and method data that it resolves at run time.
        /// </summary>
        public List<UnityAction> persistentCalls = new List<UnityAction>();
        [NonSerialized] public List<UnityAction> calls = new List<UnityAction>();
        public void AddPersistentListener(UnityAction call) => persistentCalls.Add(call);
        public override int GetPersistentEventCount() => persistentCalls.Count;
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            foreach (UnityAction a in persistentCalls.ToArray()) a();
            foreach (UnityAction a in calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public List<UnityAction<T0>> persistentCalls = new List<UnityAction<T0>>();
        [NonSerialized] public List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public override int GetPersistentEventCount() => persistentCalls.Count;
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in persistentCalls.ToArray()) a(arg0);
            foreach (UnityAction<T0> a in calls.ToArray()) a(arg0);
        }
    }
}
