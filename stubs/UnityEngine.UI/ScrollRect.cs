// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): drags move the content within the viewport; normalizedPosition is read from and written to the content's position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        public RectTransform content { get { return m_Content; } }
        public RectTransform viewport { get { return m_Viewport; } }
        public bool horizontal { get { return m_Horizontal; } }
        public bool vertical { get { return m_Vertical; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive()) return;
            if (m_Horizontal) Move(0, eventData.delta.x);
            if (m_Vertical) Move(1, eventData.delta.y);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        RectTransform View { get { return m_Viewport ? m_Viewport : (RectTransform)transform; } }

        /// <summary>How much of the content lies outside the view along the axis (0 x, 1 y).</summary>
        float Hidden(int axis) { return m_Content ? m_Content.rect.size[axis] - View.rect.size[axis] : 0; }

        // 0 shows the content's left/bottom end, 1 its right/top end; content that fits gives 0.
        float GetNormalized(int axis)
        {
            float hidden = Hidden(axis);
            if (hidden <= 0) return 0;
            Vector2 p = m_Content.localPosition;
            return (View.rect.position[axis] - p[axis] - m_Content.rect.position[axis]) / hidden;
        }

        void SetNormalized(int axis, float n)
        {
            float hidden = Hidden(axis);
            if (hidden <= 0) return;
            Vector2 p = m_Content.localPosition;
            p[axis] = View.rect.position[axis] - n * hidden - m_Content.rect.position[axis];
            m_Content.localPosition = new Vector3(p.x, p.y, m_Content.localPosition.z);
        }

        // The content follows the pointer and stops at its ends.
        void Move(int axis, float d)
        {
            float hidden = Hidden(axis);
            if (hidden > 0) SetNormalized(axis, Mathf.Clamp01(GetNormalized(axis) - d / hidden));
        }
    }
}
