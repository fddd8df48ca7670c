// Stand-in for UnityEngine (Unity engine): coroutines, yield instructions, Invoke and Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done, command;
        internal Wait wait;
        internal int resumeFrame, endOfFrameStamp;
        internal double resumeTime;
        internal object waitOn;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }

    internal enum Wait { NextFrame, Seconds, Custom, Async, Coroutine, EndOfFrame }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, so a coroutine that yields an AsyncOperation resumes on the
        /// next frame; in Unity isDone stays false until the operation has finished.
        /// </summary>
        public virtual bool isDone { get { return true; } }
        public virtual float progress { get { return isDone ? 1f : 0f; } }
    }

    public static class Time
    {
        internal static double now, unscaledNow;
        internal static int frameCount;
        static float scale = 1f;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void Reset()
        {
            now = unscaledNow = 0;
            frameCount = 0;
            scale = 1f;
            deltaTime = 0;
        }
    }

    // Runs coroutines and invokes for the frame loop in EngineHost.
    internal static class Scheduler
    {
        // Frame times are floats: a wait that is due within a microsecond counts as due.
        const double TimeSlack = 1e-6;
        static readonly List<Coroutine> all = new List<Coroutine>();
        static Coroutine current;
        static int endOfFrameStamp;
        internal static int commandDepth, commandAlive;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine is null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!owner.IsAlive || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            // Host-only bookkeeping with no Unity counterpart: a coroutine counts as a command
            // coroutine when it is started between EngineHost.BeginCommand and EndCommand, or
            // while another command coroutine is stepping, and commandAlive counts such coroutines
            // until Stop marks them done; EngineHost.CommandCoroutines reports that count.
            c.command = commandDepth > 0 || (current is not null && current.command);
            if (c.command) commandAlive++;
            owner.coroutines.Add(c);
            all.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.owner.coroutines.Remove(c);
            if (c.command) commandAlive--;
        }

        static void Finish(Coroutine c)
        {
            Stop(c);
            if (c.waiters is null) return;
            // A coroutine waiting on this one goes on at once, in the same frame.
            foreach (var w in c.waiters)
            {
                if (!w.done && w.wait == Wait.Coroutine && w.waitOn == c) Step(w);
            }
        }

        static void Step(Coroutine c)
        {
            var previous = current;
            current = c;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.LogException(e, "coroutine of " + c.owner.GetType().Name);
                more = false;
            }
            finally
            {
                current = previous;
            }
            if (c.done) return;
            if (!more)
            {
                Finish(c);
                return;
            }
            object y = c.routine.Current;
            c.waitOn = y;
            c.resumeFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds s:
                    c.wait = Wait.Seconds;
                    c.resumeTime = Time.now + s.seconds;
                    break;
                case CustomYieldInstruction _:
                    c.wait = Wait.Custom;
                    break;
                case AsyncOperation _:
                    c.wait = Wait.Async;
                    break;
                case WaitForEndOfFrame _:
                    c.wait = Wait.EndOfFrame;
                    c.endOfFrameStamp = endOfFrameStamp;
                    break;
                case Coroutine child when !child.done:
                    c.wait = Wait.Coroutine;
                    (child.waiters ??= new List<Coroutine>()).Add(c);
                    break;
                default:
                    // null, 0, true, a finished Coroutine or any other object: next frame.
                    c.wait = Wait.NextFrame;
                    break;
            }
        }

        internal static void ResumeFrame()
        {
            all.RemoveAll(x => x.done);
            int count = all.Count;
            for (int i = 0; i < count; i++)
            {
                var c = all[i];
                if (c.done || Time.frameCount < c.resumeFrame) continue;
                bool go;
                switch (c.wait)
                {
                    case Wait.NextFrame: go = true; break;
                    case Wait.Seconds: go = Time.now + TimeSlack >= c.resumeTime; break;
                    case Wait.Async: go = ((AsyncOperation)c.waitOn).isDone; break;
                    case Wait.Custom:
                        try
                        {
                            go = !((CustomYieldInstruction)c.waitOn).keepWaiting;
                        }
                        catch (Exception e)
                        {
                            Engine.LogException(e, "coroutine wait of " + c.owner.GetType().Name);
                            Stop(c);
                            go = false;
                        }
                        break;
                    default: go = false; break;
                }
                if (go) Step(c);
            }
        }

        internal static void EndOfFrame()
        {
            int stamp = ++endOfFrameStamp;
            int count = all.Count;
            for (int i = 0; i < count; i++)
            {
                var c = all[i];
                if (!c.done && c.wait == Wait.EndOfFrame && c.endOfFrameStamp < stamp) Step(c);
            }
        }

        sealed class Invoke
        {
            public MonoBehaviour target;
            public string name;
            public double time;
            public float rate;
            public bool repeat, cancelled;
        }

        static readonly List<Invoke> invokes = new List<Invoke>();

        internal static void AddInvoke(MonoBehaviour target, string name, float delay, float rate, bool repeat)
        {
            invokes.Add(new Invoke { target = target, name = name, time = Time.now + delay, rate = rate, repeat = repeat });
        }

        internal static bool IsInvoking(MonoBehaviour target, string name)
        {
            foreach (var i in invokes)
            {
                if (!i.cancelled && i.target == target && i.name == name) return true;
            }
            return false;
        }

        internal static void CancelInvoke(MonoBehaviour target, string name)
        {
            foreach (var i in invokes)
            {
                if (ReferenceEquals(i.target, target) && (name is null || i.name == name)) i.cancelled = true;
            }
        }

        internal static void RunInvokes()
        {
            invokes.RemoveAll(x => x.cancelled || !x.target.IsAlive);
            int count = invokes.Count;
            for (int n = 0; n < count; n++)
            {
                var i = invokes[n];
                if (i.cancelled || Time.now + TimeSlack < i.time) continue;
                if (i.repeat && i.rate > 0) i.time += i.rate;
                else i.cancelled = true;
                var m = Messages.FindMethod(i.target.GetType(), i.name);
                if (m is null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.name + " couldn't be called.");
                    continue;
                }
                Engine.Call(i.target, m);
            }
        }

        internal static void StopAllFor(MonoBehaviour mb)
        {
            if (mb.coroutines.Count > 0) foreach (var c in mb.coroutines.ToArray()) Stop(c);
        }

        internal static void Reset()
        {
            foreach (var c in all) c.done = true;
            all.Clear();
            invokes.Clear();
            current = null;
            commandDepth = commandAlive = 0;
        }
    }
}
