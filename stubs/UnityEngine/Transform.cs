// Stand-in for the Unity engine (Transform, RectTransform), headless.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentNoRefresh(p, worldPositionStays);
            Engine.Refresh(gameObject);
        }
        internal void SetParentNoRefresh(Transform p, bool worldPositionStays)
        {
            if (p is null && parentT is null) return;
            for (var t = p; t is not null; t = t.parentT)
                if (t == this) { Debug.LogError("SetParent: a transform cannot become its own descendant"); return; }
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            if (parentT is not null) parentT.children.Remove(this); else Engine.RemoveRoot(gameObject);
            parentT = p;
            if (p is not null) p.children.Add(this); else Engine.AddRoot(gameObject);
            if (!worldPositionStays) return;
            rotation = rot; position = pos;
            Vector3 ps = p is null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // Used when a Transform turns into a RectTransform: the new one takes the old one's place.
        internal static void Replace(Transform old, Transform nu)
        {
            nu.localPosition = old.localPosition; nu.localRotation = old.localRotation; nu.localScale = old.localScale;
            nu.parentT = old.parentT;
            if (old.parentT is not null) old.parentT.children[old.parentT.children.IndexOf(old)] = nu;
            foreach (var c in old.children) { c.parentT = nu; nu.children.Add(c); }
            old.children.Clear(); old.parentT = null; old.destroyed = true;
        }
        internal void DetachFromParent() { if (parentT is not null) { parentT.children.Remove(this); parentT = null; } }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT is null) { Engine.SetRootIndex(gameObject, index); return; }
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales are multiplied axis by axis and parent rotation is ignored, which Unity's
        /// lossyScale takes into account.
        /// </summary>
        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parentT is null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT is not null) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 v) => Translate(v, Space.Self);
        public void Translate(Vector3 v, Space space) => position += space == Space.Self ? TransformDirection(v) : v;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// The pivot is treated as centred and anchors are ignored, so the rect is sizeDelta
        /// centred on the origin, whereas in Unity it also depends on anchors and pivot and matches
        /// sizeDelta only when the anchors coincide.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
