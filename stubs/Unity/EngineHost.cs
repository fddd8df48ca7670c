// Stand-in for UnityEngine (Unity engine): the player loop, lifecycle messages and the host's side of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Stand-in only: the host program's side of the engine (what the Unity player does).
    public static class EngineHost
    {
        /// <summary>
        /// Each Frame call advances game time by this fixed step times Time.timeScale, and unscaled
        /// time by the step itself, unlike Unity, where deltaTime is the measured length of the
        /// last frame.
        /// </summary>
        public static float FrameTime = 0.02f;
        public static readonly List<string> Errors = new List<string>();
        public static Action<string> SceneLoader;

        // Destroys every object (scene and assets) without messages; clears coroutines, invokes and
        // errors; Time goes back to 0.
        public static void ResetWorld() { Engine.Reset(); }

        /// <summary>
        /// Host-only: MonoBehaviours registered between BeginLoad and EndLoad get no Awake or
        /// OnEnable when they are created; EndLoad first clears the hold on all of them and then
        /// syncs each in registration order, so every object of the load exists before the first
        /// Awake runs.
        /// </summary>
        public static void BeginLoad() { Engine.loading = true; }

        public static void EndLoad() { Engine.EndLoad(); }

        public static void MakeAsset(GameObject go) { Engine.MakeAsset(go); }

        public static void Frame() { Engine.Frame(); }

        public static void BeginCommand() { Scheduler.commandDepth++; }

        public static void EndCommand() { if (Scheduler.commandDepth > 0) Scheduler.commandDepth--; }

        // How many coroutines started by commands are still running.
        public static int CommandCoroutines { get { return Scheduler.commandAlive; } }

        public static int InFlightRequests { get { return Networking.UnityWebRequest.InFlight; } }
    }

    // Lifecycle message methods of one MonoBehaviour type, found by name (any access, no parameters).
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;

        public static Messages For(Type t)
        {
            if (cache.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = FindMethod(t, "Awake"),
                OnEnable = FindMethod(t, "OnEnable"),
                Start = FindMethod(t, "Start"),
                Update = FindMethod(t, "Update"),
                LateUpdate = FindMethod(t, "LateUpdate"),
                OnDisable = FindMethod(t, "OnDisable"),
                OnDestroy = FindMethod(t, "OnDestroy"),
            };
            cache[t] = m;
            return m;
        }

        public static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var found)) return found;
            for (var k = t; k is not null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                found = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found is not null) break;
            }
            methods[(t, name)] = found;
            return found;
        }
    }

    internal static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> loadList = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static int deadObjects, deadComponents;
        internal static bool loading;
        internal static string pendingScene;

        internal static void LogException(Exception e, string where)
        {
            if (e is TargetInvocationException && e.InnerException is not null) e = e.InnerException;
            Console.Error.WriteLine("Exception in " + where + ": " + e);
            // Each exception the engine loop catches (messages, Update, coroutines, coroutine
            // waits and invokes) is also kept in EngineHost.Errors as a one-line summary, where
            // Unity only logs it; Debug.LogError messages are not added there.
            EngineHost.Errors.Add(e.GetType().Name + ": " + e.Message + " (in " + where + ")");
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m)
        {
            if (m is null) return;
            try
            {
                object result = m.Invoke(mb, null);
                // Unity runs a Start (or other message) that returns IEnumerator as a coroutine.
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                LogException(e, mb.GetType().Name + "." + m.Name);
            }
        }

        internal static void RegisterObject(GameObject go) { objects.Add(go); }

        internal static void RegisterComponent(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                mb.messages = Messages.For(mb.GetType());
                if (mb.messages.Update?.ReturnType == typeof(void))
                    mb.updateCall = (Action)Delegate.CreateDelegate(typeof(Action), mb, mb.messages.Update);
                if (mb.messages.LateUpdate?.ReturnType == typeof(void))
                    mb.lateUpdateCall = (Action)Delegate.CreateDelegate(typeof(Action), mb, mb.messages.LateUpdate);
                if (mb.updateCall is not null || mb.lateUpdateCall is not null) updaters.Add(mb);
                if (loading)
                {
                    mb.loadPending = true;
                    loadList.Add(mb);
                }
            }
        }

        static bool InScene(GameObject go) { return !go.destroyed && !go.isAsset; }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (InScene(objects[i])) yield return objects[i];
            }
        }

        // Objects of type t on active scene objects, in creation order.
        internal static IEnumerable<Object> FindSceneObjects(Type t, bool firstOnly)
        {
            if (t == typeof(GameObject))
            {
                foreach (var go in SceneObjects())
                {
                    if (go.activeInHierarchy) yield return go;
                }
                yield break;
            }
            for (int i = 0; i < components.Count; i++)
            {
                var c = components[i];
                if (t.IsInstanceOfType(c) && !c.destroyed && InScene(c.go) && c.go.activeInHierarchy)
                {
                    yield return c;
                    if (firstOnly) yield break;
                }
            }
        }

        // Brings one MonoBehaviour's messages in line with its state: Awake when first active,
        // OnEnable / OnDisable when it becomes (in)active-and-enabled, Start queued for the next frame.
        internal static void Sync(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.loadPending || !mb.IsAlive || mb.go.isAsset) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, mb.messages.Awake);
                if (!mb.IsAlive) return;
                active = mb.go.activeInHierarchy;
            }
            bool shouldBeEnabled = active && mb.awoken && mb.enabledValue;
            if (shouldBeEnabled && !mb.enabledSent)
            {
                mb.enabledSent = true;
                Call(mb, mb.messages.OnEnable);
                if (!mb.started) pendingStart.Add(mb);
            }
            else if (!shouldBeEnabled && mb.enabledSent)
            {
                mb.enabledSent = false;
                Call(mb, mb.messages.OnDisable);
            }
            // A GameObject that goes inactive stops its components' coroutines.
            if (!mb.go.activeInHierarchy) Scheduler.StopAllFor(mb);
        }

        static void CollectTree(GameObject go, List<Component> list, bool throughInactive)
        {
            list.AddRange(go.components);
            foreach (var child in go.tr.children)
            {
                if (throughInactive || child.go.selfActive) CollectTree(child.go, list, throughInactive);
            }
        }

        internal static void ActivationChanged(GameObject go)
        {
            var list = new List<Component>();
            CollectTree(go, list, false);
            foreach (var c in list) Sync(c);
        }

        internal static void EndLoad()
        {
            loading = false;
            var list = loadList.ToArray();
            loadList.Clear();
            foreach (var mb in list) mb.loadPending = false;
            foreach (var mb in list) Sync(mb);
        }

        internal static void MakeAsset(GameObject go) { MarkAsset(go); }

        internal static void MarkAsset(GameObject go)
        {
            go.isAsset = true;
            foreach (var child in go.tr.children) MarkAsset(child.go);
        }

        internal static void DeferDestroy(Object obj)
        {
            if (obj is not null && !obj.destroyed && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var list = new List<Component>();
                CollectTree(go, list, true);
                foreach (var c in list) DestroyComponent(c);
                go.tr.parentTr?.children.Remove(go.tr);
                go.tr.parentTr = null;
                MarkDestroyed(go);
                return;
            }
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
            // this with an error and destroys nothing.
            if (obj is Transform t)
            {
                DestroyNow(t.go);
                return;
            }
            if (obj is Component comp)
            {
                DestroyComponent(comp);
                comp.go?.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            deadObjects++;
            foreach (var child in go.tr.children) MarkDestroyed(child.go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && !mb.loadPending)
            {
                if (mb.enabledSent)
                {
                    mb.enabledSent = false;
                    Call(mb, mb.messages.OnDisable);
                }
                if (mb.awoken) Call(mb, mb.messages.OnDestroy);
                Scheduler.StopAllFor(mb);
                Scheduler.CancelInvoke(mb, null);
            }
            c.destroyed = true;
            deadComponents++;
        }

        static void Compact()
        {
            if (deadObjects > 256 && deadObjects > objects.Count / 4)
            {
                objects.RemoveAll(o => o.destroyed);
                deadObjects = 0;
            }
            if (deadComponents > 256 && deadComponents > components.Count / 4)
            {
                components.RemoveAll(c => c.destroyed);
                updaters.RemoveAll(c => c.destroyed);
                deadComponents = 0;
            }
        }

        internal static void Frame()
        {
            Networking.UnityWebRequest.CompleteFinished();
            Time.frameCount++;
            Time.unscaledNow += EngineHost.FrameTime;
            Time.deltaTime = EngineHost.FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Compact();

            for (int i = 0; i < pendingStart.Count; i++)
            {
                var mb = pendingStart[i];
                if (mb.started || !mb.enabledSent || !mb.IsAlive) continue;
                mb.started = true;
                Call(mb, mb.messages.Start);
            }
            pendingStart.Clear();

            RunUpdates(false);
            Scheduler.ResumeFrame();
            Scheduler.RunInvokes();
            RunUpdates(true);
            Scheduler.EndOfFrame();

            var destroys = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var obj in destroys) DestroyNow(obj);

            if (pendingScene is not null)
            {
                string scene = pendingScene;
                pendingScene = null;
                // A requested scene is handed to the host's SceneLoader at the end of the frame;
                // with no loader set, the request is dropped, whereas Unity loads the scene
                // itself.
                EngineHost.SceneLoader?.Invoke(scene);
            }
        }

        static void RunUpdates(bool late)
        {
            var list = updaters.ToArray();
            foreach (var mb in list)
            {
                var call = late ? mb.lateUpdateCall : mb.updateCall;
                if (call is null || !mb.started || !mb.enabledSent || !mb.IsAlive) continue;
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    LogException(e, mb.GetType().Name + (late ? ".LateUpdate" : ".Update"));
                }
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            foreach (var c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            updaters.Clear();
            pendingStart.Clear();
            loadList.Clear();
            destroyQueue.Clear();
            deadObjects = deadComponents = 0;
            loading = false;
            pendingScene = null;
            Scheduler.Reset();
            Time.Reset();
            EngineHost.Errors.Clear();
            InputSystem.InputDevice.ResetDevices();
            Input.ResetTouches();
        }
    }
}
