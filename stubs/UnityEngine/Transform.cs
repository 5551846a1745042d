// Stand-in for the Unity engine: Transform (hierarchy, local and world position / rotation / scale) and
// RectTransform (anchors, offsets and size as plain values; rect and local position computed from them and the
// parent rect).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform mParent;
        readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        public bool hasChanged = true;

        /// Takes the place of old (the plain Transform a RectTransform replaces) in the hierarchy.
        internal void TakeOver(Transform old)
        {
            mParent = old.mParent;
            mChildren.AddRange(old.mChildren);
            foreach (Transform child in mChildren)
            {
                child.mParent = this;
            }
            if (mParent != null)
            {
                mParent.mChildren[mParent.mChildren.IndexOf(old)] = this;
            }
            localPosition = old.mLocalPosition;
            mLocalRotation = old.mLocalRotation;
            mLocalScale = old.mLocalScale;
        }

        /// Takes a destroyed transform out of its parent's children.
        internal void Unlink()
        {
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
        }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }

        public Transform root { get { return mParent == null ? this : mParent.root; } }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// With worldPositionStays the world position, rotation and scale are kept; otherwise the local ones.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == mParent)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            mParent = parent;
            if (parent != null)
            {
                parent.mChildren.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            hasChanged = true;
            EngineLoop.ActiveChanged(gameObject, was);
        }

        static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public int childCount { get { return mChildren.Count; } }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        public void SetAsLastSibling()
        {
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
                mParent.mChildren.Add(this);
            }
        }

        /// Finds a descendant by a path of child names separated by '/', inactive ones included.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.mChildren.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void DetachChildren()
        {
            foreach (Transform child in mChildren.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public Vector3 localPosition
        {
            get { return LocalPosition(); }
            set { SetLocalPosition(value); hasChanged = true; }
        }

        /// A RectTransform works its local position out from its anchors.
        internal virtual Vector3 LocalPosition()
        {
            return mLocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            mLocalPosition = value;
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; hasChanged = true; } }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        /// World scale as the product of the local scales (rotation ignored).
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + mLocalRotation * Vector3.Scale(mLocalScale, point);
            return mParent == null ? p : mParent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = mParent == null ? point : mParent.InverseTransformPoint(point);
            p = Quaternion.Inverse(mLocalRotation) * (p - localPosition);
            return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
        }

        /// Turns the forward axis toward the point, with world up as the up hint.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }
    }

    /// The local position (x, y) is the anchor reference point in the parent's rect plus anchoredPosition:
    /// setting anchors, pivot, anchoredPosition or offsets moves the object; sizeDelta alone keeps
    /// anchoredPosition; setting localPosition or position sets anchoredPosition.
    public sealed class RectTransform : Transform
    {
        Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 mAnchoredPosition;
        Vector2 mPivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; hasChanged = true; } }

        public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; hasChanged = true; } }

        public Vector2 anchoredPosition { get { return mAnchoredPosition; } set { mAnchoredPosition = value; hasChanged = true; } }

        public Vector2 pivot { get { return mPivot; } set { mPivot = value; hasChanged = true; } }

        internal void CopyRect(RectTransform o)
        {
            mAnchorMin = o.mAnchorMin;
            mAnchorMax = o.mAnchorMax;
            mAnchoredPosition = o.mAnchoredPosition;
            sizeDelta = o.sizeDelta;
            mPivot = o.mPivot;
        }

        /// The anchor reference point in the parent's space: the point at the pivot's fraction of the
        /// rectangle the anchors mark out in the parent's rect (the origin without a RectTransform parent).
        Vector2 AnchorPoint()
        {
            if (!(parent is RectTransform p))
            {
                return Vector2.zero;
            }
            Rect r = p.rect;
            return new Vector2(r.x, r.y) + Vector2.Scale(r.size, mAnchorMin + Vector2.Scale(mAnchorMax - mAnchorMin, mPivot));
        }

        internal override Vector3 LocalPosition()
        {
            Vector2 p = AnchorPoint() + mAnchoredPosition;
            return new Vector3(p.x, p.y, base.LocalPosition().z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            mAnchoredPosition = (Vector2)value - AnchorPoint();
            base.SetLocalPosition(value);
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
                hasChanged = true;
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
                hasChanged = true;
            }
        }

        /// The rectangle in local space around the pivot: the anchored part of the parent rect plus sizeDelta.
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform p)
                {
                    size += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// Corners in world space: bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }
    }
}
