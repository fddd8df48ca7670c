// Stand-in for UnityEngine.Events (Unity engine): UnityAction / UnityEvent with persistent (scene) and runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneFor(IDictionary<Object, Object> map);

        // A persistent listener whose target is inside a cloned hierarchy is bound to the clone's counterpart.
        internal static List<TDelegate> Remap<TDelegate>(List<TDelegate> listeners, IDictionary<Object, Object> map) where TDelegate : Delegate
        {
            var copy = new List<TDelegate>();
            foreach (var listener in listeners)
            {
                foreach (var d in listener.GetInvocationList())
                {
                    if (d.Target is Object o && map.TryGetValue(o, out var mapped))
                        copy.Add((TDelegate)Delegate.CreateDelegate(typeof(TDelegate), mapped, d.Method));
                    else
                        copy.Add((TDelegate)d);
                }
            }
            return copy;
        }

        internal static void Guard(Delegate listener, Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Engine.LogException(e, "event listener " + listener.Method.DeclaringType?.Name + "." + listener.Method.Name);
            }
        }
    }

    // Listeners on inactive objects still fire; persistent listeners first, then runtime ones.
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> persistent = new List<UnityAction>();
        readonly List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) { runtime.Add(call); }

        public void RemoveListener(UnityAction call) { runtime.Remove(call); }

        // Stand-in only: a listener wired in the scene / prefab (the host builds scenes in code).
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }

        public void Invoke()
        {
            foreach (var l in persistent.ToArray()) Guard(l, () => l());
            foreach (var l in runtime.ToArray()) Guard(l, () => l());
        }

        internal override UnityEventBase CloneFor(IDictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.persistent = Remap(persistent, map);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();
        readonly List<UnityAction<T0>> runtime = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { runtime.Add(call); }


        // Stand-in only: a listener wired in the scene / prefab (the host builds scenes in code).
        public void AddPersistentListener(UnityAction<T0> call) { persistent.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var l in persistent.ToArray()) Guard(l, () => l(arg0));
            foreach (var l in runtime.ToArray()) Guard(l, () => l(arg0));
        }

        internal override UnityEventBase CloneFor(IDictionary<Object, Object> map)
        {
            var copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            copy.persistent = Remap(persistent, map);
            return copy;
        }
    }
}
