// Stand-in for UnityEngine (Unity engine): MonoBehaviour with coroutines and Invoke by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Engine-side state of the lifecycle messages.
        internal bool awoken, enabledSent, started, loadPending;
        internal Messages messages;
        internal Action updateCall, lateUpdateCall;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine);
        }

        // Stops only a coroutine that was started with this same enumerator object.
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.routine, routine)) Scheduler.Stop(c);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) Scheduler.Stop(c);
        }

        // Invokes use scaled time and belong to this instance; methods are found by name.
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.AddInvoke(this, methodName, time, repeatRate, true);
        }

        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
