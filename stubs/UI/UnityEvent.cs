// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction), Unity is not on this machine:
// runtime listeners only, called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() {
            calls.Clear();
        }

        internal void Remove(Delegate call) {
            calls.RemoveAll(d => d.Equals(call));
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction call) {
            Remove(call);
        }

        /// <summary>Calls the listeners there were when Invoke began.</summary>
        public void Invoke() {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call) {
            Remove(call);
        }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}
