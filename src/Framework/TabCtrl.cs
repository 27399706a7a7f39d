/*
 * Keeps a set of toggles in step with a matching array of pages. Init gathers the child toggles,
 * renames each one to its index, places them in toggleGroup and routes every change through
 * EmitChange. It then picks a first selection and emits it. EmitChange forwards the index to
 * onSelectChanged when that event has listeners set in the Inspector, and otherwise hides the
 * previous page and shows the selected one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Framework
{
    [AddComponentMenu("Framework/UI/TabCtrl", 100)]
    [ExecuteInEditMode]
    /// <summary>
    /// 选项卡 - 包含多个开关 toggles 和多个内容页面 pages
    /// </summary>
    public class TabCtrl : BaseCtrl
    {
        [System.Serializable]
        public class SelectChangeEvent : UnityEvent<int> { }

        public ToggleGroup toggleGroup;
        public Toggle[] toggles;
        public bool isMultiCheck = false;
        public int initSel = -1;
        protected int curSel = -1;
        public GameObject[] pages;
        public SelectChangeEvent onSelectChanged;
        /// <summary>
        /// Holds the toggle's new state only while EmitChange runs, so onSelectChanged listeners
        /// can read it; it is false at all other times.
        /// </summary>
        public static bool currentValue = false;

        /// <summary>
        /// Shared scratch list, cleared at the start of each Init and used only inside Init.
        /// </summary>
        static List<int> tempIndex;
        static List<int> TempIndex
        {
            get
            {
                if (tempIndex == null)
                {
                    tempIndex = new List<int>();
                }
                return tempIndex;
            }
        }
        public int CurSel
        {
            get
            {
                return curSel;
            }
            set
            {
                SetCurSel(value);
            }
        }
        public List<Toggle> ActiveToggles
        {
            get
            {
                List<Toggle> r = new List<Toggle>();
                for (int i = 0; i < toggles.Length; ++i)
                {
                    if (toggles[i].isOn)
                    {
                        r.Add(toggles[i]);
                    }
                }
                return r;
            }
        }
        public List<int> ActiveIndex
        {
            get
            {
                List<Toggle> actives = ActiveToggles;
                List<int> r = new List<int>();
                foreach (var toggle in actives)
                {
                    // Reports each toggle's sibling index under its parent, not its position in
                    // the toggles array.
                    r.Add(toggle.transform.GetSiblingIndex());
                }
                return r;
            }
        }
        public Toggle GetToggle(string name)
        {
            for (int i = 0; i < toggles.Length; ++i)
            {
                if (toggles[i].name == name)
                {
                    return toggles[i];
                }
            }
            return null;
        }
        public Toggle GetToggle(int i)
        {
            if (i >= 0 && i < toggles.Length)
            {
                return toggles[i];
            }
            else
            {
                return null;
            }
        }
        public bool IsOn(string name)
        {
            var toggle = GetToggle(name);
            if (toggle)
            {
                return toggle.isOn;
            }
            return false;
        }
        public bool IsOn(int i)
        {
            var toggle = GetToggle(i);
            if (toggle)
            {
                return toggle.isOn;
            }
            return false;
        }
        public void OnSelectChangedDef(int i, bool b)
        {
            // Only a switch-on to a new index changes pages; switch-off events and repeats of the
            // current index are ignored.
            if (b && curSel != i)
            {
                ShowPage(curSel, false);
                curSel = i;
                ShowPage(curSel);
            }
        }
        public void ShowPage(int i, bool b = true)
        {
            if (i >= 0 && i < pages.Length)
            {
                GameObject page = pages[i];
                if (page)
                {
                    page.SetActive(b);
                }
            }
        }
        protected override void Init()
        {
            base.Init();

            toggles = GetComponentsInChildren<Toggle>();

            List<int> tempCheckedInx = TempIndex;
            tempCheckedInx.Clear();
            int len = toggles.Length;
            for (int ci = 0; ci < len; ++ci)
            {
                Toggle c = toggles[ci];
                c.group = toggleGroup;
                // After this renaming, GetToggle(name) and IsOn(name) take index strings such as
                // "2".
                c.name = ci.ToString();
                // The first toggle found on becomes initSel. It is switched off before its
                // listener is attached, so setting CurSel later turns it on again and raises the
                // change.
                if(c.isOn && initSel == -1)
                {
                    c.isOn = false;
                    initSel = ci;
                    tempCheckedInx.Add(ci);
                }
                // Copying ci into index gives each lambda its own value; the for-loop variable
                // itself is shared across iterations.
                int index = ci;
                c.onValueChanged.AddListener((bool b) =>
                {
                    EmitChange(index, b);
                });
            }
            if (pages.Length == 0)
            {
                Transform page = transform.FindChild("page");
                if (page)
                {
                    pages = page.GetChildrenObject();
                }
            }
            // Single-select tabs fall back to the first toggle; multi-check tabs may start with
            // nothing selected.
            if (!isMultiCheck && initSel == -1)
            {
                initSel = 0;
            }
            if (initSel != -1)
            {
                if (!tempCheckedInx.Contains(initSel))
                {
                    tempCheckedInx.Add(initSel);
                }
                CurSel = initSel;
            }
            // Every recorded index is emitted explicitly, so pages and listeners update even when
            // switching the toggle on raised no change event.
            for (int i = 0; i < tempCheckedInx.Count; ++i)
            {
                EmitChange(tempCheckedInx[i]);
            }
        }
        protected override void Remove()
        {
            base.Remove();

            int len = toggles.Length;
            for (int ci = 0; ci < len; ++ci)
            {
                Toggle c = toggles[ci];
                c.onValueChanged.RemoveAllListeners();
            }
        }

        void EmitChange(int i, bool b = true)
        {
            currentValue = b;
            if (onSelectChanged != null && onSelectChanged.GetPersistentEventCount() > 0)
            {
                onSelectChanged.Invoke(i);
                // curSel is still recorded when listeners handle the change, so CurSel stays
                // current.
                curSel = i;
            }
            else
            {
                OnSelectChangedDef(i, b);
            }
            currentValue = false;
        }
        /// <summary>
        /// Setting CurSel only switches the toggle on. curSel itself changes later, when the
        /// toggle's change event reaches EmitChange, and an index out of range is ignored.
        /// </summary>
        void SetCurSel(int i)
        {
            if (i >= 0 && i < toggles.Length)
            {
                var toggle = toggles[i];
                toggle.isOn = true;
            }
        }
    }
}
