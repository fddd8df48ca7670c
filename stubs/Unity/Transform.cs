// Stand-in for UnityEngine (Unity engine): Transform / RectTransform hierarchy with TRS (world = parent world * local).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Transform parent
        {
            get { return parentTr; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
            for (var t = p; t is not null; t = t.parentTr)
            {
                if (ReferenceEquals(t, this)) return;
            }
            Vector3 wp = position, wscale = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy;
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            if (p is not null && p.go.isAsset) Engine.MarkAsset(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p is null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                ls = new Vector3(Div(wscale.x, ps.x), Div(wscale.y, ps.y), Div(wscale.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) Engine.ActivationChanged(go);
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place here, while Unity moves a root object to the end of
            // its scene's root order.
            if (parentTr is null) return;
            parentTr.children.Remove(this);
            parentTr.children.Add(this);
        }

        public Vector3 localPosition
        {
            get { return lp; }
            set { lp = value; }
        }

        public Quaternion localRotation
        {
            get { return lr; }
            set { lr = Quaternion.NormalizeSafe(value); }
        }

        public Vector3 localScale
        {
            get { return ls; }
            set { ls = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return lr.eulerAngles; }
            set { lr = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 position
        {
            get { return parentTr is null ? lp : parentTr.TransformPoint(lp); }
            set { lp = parentTr is null ? value : parentTr.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTr is null ? lr : parentTr.rotation * lr; }
            set
            {
                var q = Quaternion.NormalizeSafe(value);
                lr = parentTr is null ? q : Quaternion.NormalizeSafe(Quaternion.Inverse(parentTr.rotation) * q);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
        public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }

        /// <summary>
        /// Internal in this stub, so scripts cannot read it, unlike Unity's public lossyScale.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentTr is null ? ls : Vector3.Scale(parentTr.lossyScale, ls); }
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        // Self: the move is turned by this transform's rotation (scale ignored); World: added as is.
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            lr = Quaternion.NormalizeSafe(lr * Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        public void LookAt(Transform target)
        {
            var d = target.position - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, new Vector3(0f, 1f, 0f));
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            var r = lr * Vector3.Scale(ls, p) + lp;
            return parentTr is null ? r : parentTr.TransformPoint(r);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentTr is null ? p : parentTr.InverseTransformPoint(p);
            q = Quaternion.Inverse(lr) * (q - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        internal RectTransform() { }
    }
}
