// Stand-in for the game engine's Transform and RectTransform (UnityEngine): hierarchy, local/world
// position, rotation and scale; RectTransform keeps plain layout values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and the parent/child hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform parentInternal => m_parent;

        /// <summary>Copies hierarchy and local values from the Transform this one replaces.</summary>
        internal void TakeOver(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition;
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            m_parent = old.m_parent;
            if (m_parent != null) m_parent.children[m_parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform c in children) c.m_parent = this;
        }

        public Transform parent => m_parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_parent == null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_LocalRotation : m_parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_parent == null ? value : Conj(m_parent.rotation) * value;
        }

        public Vector3 up => rotation * Vector3.up;

        /// <summary>Rotates by Euler angles in local space (Lerp with t = 0 renormalises).</summary>
        public void Rotate(Vector3 eulers) => m_LocalRotation = Quaternion.Lerp(m_LocalRotation * Quaternion.Euler(eulers), Quaternion.identity, 0);

        /// <summary>Local point to world (scale, rotation, position, then the parents').</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_parent == null ? w : m_parent.TransformPoint(w);
        }

        /// <summary>
        /// This is internal here, whereas Unity's InverseTransformPoint is public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            if (m_parent != null) w = m_parent.InverseTransformPoint(w);
            Vector3 p = Conj(m_LocalRotation) * (w - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        /// <summary>
        /// This is private here, whereas Unity exposes it as the public lossyScale.
        /// </summary>
        Vector3 LossyScale => m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.LossyScale, m_LocalScale);

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Re-parents; with worldPositionStays the world position/rotation/scale are kept.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            Vector3 pos = position, scale = LossyScale;
            Quaternion rot = rotation;
            bool was = m_go.activeInHierarchy;
            m_parent?.children.Remove(this);
            m_parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.LossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p != null && p.m_go.isAsset) Host.MarkAsset(m_go);
            Host.ActiveChanged(m_go, was);
        }

        /// <summary>Drops the parent link without callbacks (destruction).</summary>
        internal void Detach()
        {
            m_parent?.children.Remove(this);
            m_parent = null;
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Quaternion Conj(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    /// <summary>UI transform; anchoredPosition3D is the local position, the rest are stored values.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// In Unity, sizeDelta, offsetMax and the anchored position are derived from each other and
        /// the anchors, so setting one moves the others; here each is a plain value set on its own.
        /// </summary>
        public Vector2 sizeDelta;
        public Vector2 offsetMax;

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
