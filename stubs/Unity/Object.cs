// Stand-in for UnityEngine (Unity engine): Object / GameObject / Component / Behaviour object model.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        // Unity's "fake null": destroyed objects and components never attached to a GameObject
        // (made with new) compare equal to null.
        internal virtual bool IsAlive { get { return !destroyed; } }

        static bool IsNull(Object o) { return o is null || !o.IsAlive; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return other is Object o ? this == o : other is null && IsNull(this); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent);
        }

        // Deferred: the object goes at the end of the current frame.
        public static void Destroy(Object obj) { Engine.DeferDestroy(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Engine.FindSceneObjects(typeof(T), true)) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.FindSceneObjects(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true;
        internal bool isAsset;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            Engine.RegisterObject(this);
            Engine.RegisterComponent(tr);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted as a tag in this stub. Unity throws a UnityException when the
            // tag is not defined in the project's tag list.
            set { tagValue = value; }
        }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return selfActive && !destroyed && (tr.parentTr is null || tr.parentTr.go.activeInHierarchy); }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object, this stub returns silently. Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (selfActive == value || destroyed) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), true);
        }

        internal Component AddComponent(Type type, bool register)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // A GameObject has one transform; asking for a RectTransform turns it into one, as in Unity.
                if (type == typeof(RectTransform)) EnsureRectTransform();
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is EventSystems.UIBehaviour || c is Canvas) EnsureRectTransform();
            c.go = this;
            components.Add(c);
            if (register)
            {
                Serializer.Populate(c);
                Engine.RegisterComponent(c);
                Engine.Sync(c);
            }
            return c;
        }

        internal void EnsureRectTransform()
        {
            if (tr is RectTransform) return;
            var old = tr;
            var rt = new RectTransform();
            rt.go = this;
            rt.lp = old.lp; rt.lr = old.lr; rt.ls = old.ls;
            rt.parentTr = old.parentTr;
            if (old.parentTr is not null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parentTr = rt;
            old.children.Clear();
            old.destroyed = true;
            components[components.IndexOf(old)] = rt;
            tr = rt;
            Engine.RegisterComponent(rt);
        }

        // As in Unity, a T that is neither a Component nor an interface (e.g. Material, GameObject) throws.
        static void CheckComponentType<T>()
        {
            if (!typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsInterface)
                throw new ArgumentException("GetComponent requires that the requested component '" + typeof(T).Name + "' derives from MonoBehaviour or Component or is an interface.");
        }

        public T GetComponent<T>()
        {
            CheckComponentType<T>();
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        // Includes this object; depth first; active objects only.
        public T GetComponentInChildren<T>()
        {
            CheckComponentType<T>();
            if (!activeInHierarchy) return default;
            var list = new List<T>();
            CollectInChildren(this, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            CheckComponentType<T>();
            var list = new List<T>();
            if (activeInHierarchy) CollectInChildren(this, list, false);
            return list.ToArray();
        }

        static bool CollectInChildren<T>(GameObject g, List<T> list, bool firstOnly)
        {
            foreach (var c in g.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly) return true;
                }
            }
            foreach (var child in g.tr.children)
            {
                if (child.go.selfActive && CollectInChildren(child.go, list, firstOnly) && firstOnly) return true;
            }
            return false;
        }

        // Includes this object, then its parents; active objects only.
        public T GetComponentInParent<T>()
        {
            CheckComponentType<T>();
            for (var g = this; g is not null; g = g.tr.parentTr?.go)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components) if (c is T t) return t;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>()
        {
            CheckComponentType<T>();
            var list = new List<T>();
            for (var g = this; g is not null; g = g.tr.parentTr?.go)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.components) if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        // Active scene objects only; a '/' in the name is a path from parent to child.
        public static GameObject Find(string name)
        {
            if (name is null) return null;
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.tr;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parentTr;
                    if (t is null || t.go.name != parts[i]) break;
                }
                if (i >= 0) continue;
                if (rooted && t.parentTr is not null) continue;
                return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.SceneObjects())
            {
                // In this stub, a tag that is not defined simply matches nothing and gives an
                // empty array. Unity throws a UnityException for an undefined tag.
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        internal override bool IsAlive { get { return !destroyed && go is not null && !go.destroyed; } }

        internal override string GetName() { return go is null ? base.GetName() : go.name; }

        internal override void SetName(string value)
        {
            if (go is null) base.SetName(value);
            else go.name = value;
        }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.tr; } }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                Engine.Sync(this);
            }
        }

        // As in Unity, a destroyed behaviour throws when this is read.
        public bool isActiveAndEnabled
        {
            get
            {
                if (destroyed || go is not null && go.destroyed)
                    throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
                return enabledValue && IsAlive && go.activeInHierarchy;
            }
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
