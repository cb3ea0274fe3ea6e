// Stand-in for Unity's Transform: parent/children hierarchy with local and world position, rotation and scale (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal Transform parent_;
        internal readonly List<Transform> children_ = new List<Transform>();
        internal Vector3 local_position_;
        internal Quaternion local_rotation_ = Quaternion.identity;
        internal Vector3 local_scale_ = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return parent_; }
            set { SetParent(value, true); }
        }
        void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_) return;
            bool was_active = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parent_ != null) parent_.children_.Remove(this);
            parent_ = p;
            if (p != null) p.children_.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                local_scale_ = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was_active != gameObject.activeInHierarchy) PlayerLoop.RefreshTree(gameObject);
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public int childCount { get { return children_.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, while Unity throws
        /// its own exception for a child that is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children_[index]; }

        public Vector3 localPosition { get { return local_position_; } set { local_position_ = value; } }
        public Quaternion localRotation { get { return local_rotation_; } set { local_rotation_ = value.Normalized(); } }
        public Vector3 localScale { get { return local_scale_; } set { local_scale_ = value; } }
        public Vector3 localEulerAngles { get { return local_rotation_.eulerAngles; } set { local_rotation_ = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parent_ == null ? local_position_ : parent_.TransformPoint(local_position_); }
            set { local_position_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parent_ == null ? local_rotation_ : parent_.rotation * local_rotation_; }
            set { local_rotation_ = (parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value).Normalized(); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            // Scales are multiplied per axis and parent rotations are ignored, so with rotated
            // parents and non-uniform scale the result can differ from Unity's, which takes
            // lossyScale from the world matrix.
            get
            {
                Vector3 s = local_scale_;
                for (Transform t = parent_; t != null; t = t.parent_)
                    s = new Vector3(s.x * t.local_scale_.x, s.y * t.local_scale_.y, s.z * t.local_scale_.z);
                return s;
            }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.parent_)
                p = t.local_position_ + t.local_rotation_ * new Vector3(p.x * t.local_scale_.x, p.y * t.local_scale_.y, p.z * t.local_scale_.z);
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent_ != null) p = parent_.InverseTransformPoint(p);
            p = Quaternion.Inverse(local_rotation_) * (p - local_position_);
            return new Vector3(Div(p.x, local_scale_.x), Div(p.y, local_scale_.y), Div(p.z, local_scale_.z));
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        internal override void DestroyNow()
        {
            Debug.LogError("Destroying the transform component is not allowed.");
        }
    }
}
