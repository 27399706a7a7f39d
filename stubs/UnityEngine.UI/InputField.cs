// Stand-in for UnityEngine.UI.InputField (Unity UI): the typed text; onEndEdit when typing ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
