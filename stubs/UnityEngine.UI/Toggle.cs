// Stand-in for UnityEngine.UI.Toggle (Unity UI): isOn, flipped by a click; in a ToggleGroup the others go off and the last one on stays on; onValueChanged on every change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group) m_Group.Unregister(this);
                m_Group = value;
                if (m_Group && IsActive()) m_Group.Register(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                bool grouped = m_Group && IsActive();
                // A refused switch-off of the last toggle on returns without invoking
                // onValueChanged; Unity also keeps it on, but still invokes onValueChanged with
                // true.
                if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value && grouped) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        void OnEnable() { if (m_Group) m_Group.Register(this); }

        void OnDisable() { if (m_Group) m_Group.Unregister(this); }
    }
}
