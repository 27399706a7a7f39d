// Stand-in for UnityEngine.UI.ToggleGroup (Unity UI): the active toggles set to it, of which one going on turns the others off.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } }

        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) { toggles.Remove(t); }
        internal bool AnyOtherOn(Toggle t) { return toggles.Exists(x => x != t && x.isOn); }

        internal void NotifyToggleOn(Toggle t)
        {
            foreach (Toggle x in toggles.ToArray())
                if (x != t) x.isOn = false;
        }
    }
}
