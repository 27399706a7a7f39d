// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the current one (one is kept on its own object when no scene has one), the selected object, and sending events to handler components.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        [SerializeField] int m_DragThreshold = 10;
        GameObject m_CurrentSelected;

        public static EventSystem current
        {
            get
            {
                if (!s_Current)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    s_Current = go.AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        /// <summary>Deselect goes to the old object's handlers, select to the new one's.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_CurrentSelected) return;
            var data = new BaseEventData(this);
            if (m_CurrentSelected) Send<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(data));
            m_CurrentSelected = selected;
            if (selected) Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        /// <summary>No geometry here: the hits are the object under the pointer (pointerEnter), then its ancestors.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            for (Transform t = eventData.pointerEnter ? eventData.pointerEnter.transform : null; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }

        void OnEnable() { s_Current = this; }

        void OnDisable() { if (s_Current == this) s_Current = null; }

        static List<T> Receivers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            foreach (Component c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        /// <summary>Calls f on every enabled T component of go; false when there is none.</summary>
        internal static bool Send<T>(GameObject go, Action<T> f) where T : IEventSystemHandler
        {
            List<T> list = Receivers<T>(go);
            foreach (T h in list) f(h);
            return list.Count > 0;
        }

        /// <summary>The object itself or its nearest ancestor that has an enabled T component.</summary>
        internal static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Receivers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }
}
