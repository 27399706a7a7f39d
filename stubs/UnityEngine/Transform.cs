// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the hierarchy, sibling order and
// plain 2D layout values (scale does not enter world positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// worldPositionStays is ignored: the local position is kept either way, where Unity, given
        /// true, changes it to hold the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.asset) Engine.roots.Add(gameObject);
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
            {
                t = t.children.Find(c => c.name == n);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        List<Transform> Siblings { get { return m_Parent != null ? m_Parent.children : null; } }
        public int GetSiblingIndex() { return Siblings != null ? Siblings.IndexOf(this) : Engine.roots.IndexOf(gameObject); }
        public void SetSiblingIndex(int index)
        {
            // Root objects keep their order here; Unity reorders them within the scene.
            if (Siblings == null) return;
            Siblings.Remove(this);
            Siblings.Insert(Mathf.Clamp(index, 0, Siblings.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 position
        {
            // Sums the parents' local positions only; rotation and scale, which Unity applies,
            // play no part.
            get { return m_Parent != null ? m_Parent.position + m_LocalPosition : m_LocalPosition; }
            set { m_LocalPosition = m_Parent != null ? value - m_Parent.position : value; }
        }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public void Translate(float x, float y, float z) { m_LocalPosition += new Vector3(x, y, z); }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
        Vector2 ParentSize
        {
            get { return parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height); }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is ignored and the result is always true; Unity returns false when the point
            // can't be mapped onto the rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
