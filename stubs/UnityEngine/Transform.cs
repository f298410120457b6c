// Stand-in for the Unity engine's Transform and RectTransform; not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Local position, rotation and scale; world values composed through the parent chain.</summary>
    public class Transform : Component
    {
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();

        internal Transform() { }

        internal override void ResetEngineState() { mChildren = new List<Transform>(); mParent = null; }

        public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
        public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value.Safe; }
        public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }

        public Vector3 position
        {
            get => (object)mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
            set => mLocalPosition = (object)mParent == null ? value : mParent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
            set => mLocalRotation = (object)mParent == null ? value.Safe : Quaternion.Inverse(mParent.rotation) * value;
        }
        /// <summary>The product of the scales up the chain (approximate under rotation, as in the engine).</summary>
        public Vector3 lossyScale => (object)mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
            return (object)mParent == null ? q : mParent.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)mParent != null) p = mParent.InverseTransformPoint(p);
            Vector3 d = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
            return new Vector3(Div(d.x, mLocalScale.x), Div(d.y, mLocalScale.y), Div(d.z, mLocalScale.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // ---- Hierarchy ----

        /// <summary>Setting it keeps the world position, rotation and scale.</summary>
        public Transform parent { get => mParent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.IsLive;
            Attach(p, worldPositionStays);
            gameObject.AfterLiveChange(was);
        }

        /// <summary>Moves under <paramref name="p"/> (null: to the root) without lifecycle messages.</summary>
        internal void Attach(Transform p, bool keepWorld)
        {
            if (!IsAlive(p)) p = null;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if ((object)mParent != null) mParent.mChildren.Remove(this);
            mParent = p;
            if ((object)p != null) p.mChildren.Add(this);
            if (!keepWorld) return;
            position = wp;
            rotation = wr;
            Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
            mLocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        }

        /// <summary>Makes <paramref name="t"/> this object's transform, keeping values and hierarchy.</summary>
        internal void ReplaceWith(Transform t)
        {
            t.mGameObject = mGameObject;
            t.mLocalPosition = mLocalPosition;
            t.mLocalRotation = mLocalRotation;
            t.mLocalScale = mLocalScale;
            t.mParent = mParent;
            t.mChildren = mChildren;
            foreach (Transform ch in mChildren) ch.mParent = t;
            if ((object)mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = t;
            mGameObject.mComponents[0] = t;
            mDestroyed = true;
        }

        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];

        /// <summary>A direct child by name (inactive ones too), or a path "a/b" of names.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform ch in t.mChildren)
                    if (ch.gameObject.mName == part) { next = ch; break; }
                if ((object)next == null) return null;
                t = next;
            }
            return t;
        }
    }

    /// <summary>Rect values are plain holders; rect is sizeDelta centred on the pivot.</summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// These are plain holders here, so setting them changes neither sizeDelta nor rect; in
        /// Unity, offsetMin and offsetMax move the rect's edges.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// The pivot is fixed at the centre and cannot be set here; in Unity it is settable.
        /// </summary>
        public Vector2 pivot { get; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// This is built from sizeDelta and the fixed pivot alone; in Unity, the rect also depends
        /// on the anchors.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
