using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Keeps the UI containers by level, the window prefabs and the windows by name. Windows are
    /// shown under a container; a window not yet made is made from its prefab: a registered one,
    /// else the view of that name in Resources.
    /// </summary>
    public class UISystem : SystemBase
    {
        private Dictionary<int, UIContainer> containers = new Dictionary<int, UIContainer>();
        private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private Dictionary<string, UIWindow> windows = new Dictionary<string, UIWindow>();

        public static GameObject CurrentSelectedGameObject
        {
            get { return EventSystem.current.currentSelectedGameObject; }
        }

        #region Container

        public void AddContainer(UIContainer c, int level)
        {
            containers[level] = c;
        }

        public void RemoveContainer(UIContainer c)
        {
            foreach (var kv in containers)
            {
                if (kv.Value == c)
                {
                    containers.Remove(kv.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// A level with no container gets a new one.
        /// </summary>
        public UIContainer GetContainer(int level)
        {
            UIContainer c;
            if (!containers.TryGetValue(level, out c) || !c)
            {
                int old = UIContainer.currentContainerLevel;
                UIContainer.currentContainerLevel = level;
                GameObject go = new GameObject("UIContainer" + level);
                go.AddComponent<Canvas>();
                // UIContainer adds itself at currentContainerLevel when it wakes.
                c = go.AddComponent<UIContainer>();
                UIContainer.currentContainerLevel = old;
            }
            return c;
        }

        public UIContainer GetContainer(UIShowLevel level)
        {
            return GetContainer((int)level);
        }

        #endregion

        #region Window

        public void AddPrefab(string name, GameObject prefab)
        {
            prefabs[name] = prefab;
        }

        public GameObject GetPrefab(string name)
        {
            GameObject prefab;
            if (!prefabs.TryGetValue(name, out prefab) || !prefab)
            {
                prefab = Resources.Load<GameObject>(name);
                prefabs[name] = prefab;
            }
            return prefab;
        }

        public void RegisterWindow(UIWindow w)
        {
            windows[w.name] = w;
        }

        public UIWindow GetWindow(string name, bool create)
        {
            UIWindow w;
            if (windows.TryGetValue(name, out w) && w)
                return w;
            return create ? CreateWindow(name, null, name) : null;
        }

        public bool IsShowing(string name)
        {
            UIWindow w = GetWindow(name, false);
            return w && w.IsShowing();
        }

        public UIWindow Show(string name)
        {
            return Show(name, null, string.Empty, string.Empty);
        }

        public UIWindow Show(string name, string param)
        {
            return Show(name, null, string.Empty, param);
        }

        public UIWindow Show(string name, GameObject parent)
        {
            return Show(name, parent, string.Empty, string.Empty);
        }

        /// <summary>
        /// Shows the window windowName (name when empty), made from the prefab name under parent
        /// (the default container when null) if there is none.
        /// </summary>
        public UIWindow Show(string name, GameObject parent, string windowName, string param)
        {
            if (string.IsNullOrEmpty(windowName))
                windowName = name;
            UIWindow w = GetWindow(windowName, false);
            if (!w)
                w = CreateWindow(name, parent, windowName);
            return Show(w, param);
        }

        public UIWindow Show(UIWindow w, string param)
        {
            w.Param = param == null ? string.Empty : param;
            w.showing = true;
            w.gameObject.SetActive(true);
            w.transform.SetAsLastSibling();
            w.OnShow();
            return w;
        }

        /// <summary>
        /// A window with closeWhenHide is destroyed, any other is only deactivated.
        /// </summary>
        public void Hide(UIWindow w)
        {
            if (!w.showing)
                return;
            w.showing = false;
            w.OnHide();
            if (w.closeWhenHide)
            {
                if (windows.ContainsKey(w.name) && windows[w.name] == w)
                    windows.Remove(w.name);
                Destroy(w.gameObject);
            }
            else
            {
                w.gameObject.SetActive(false);
            }
        }

        UIWindow CreateWindow(string name, GameObject parent, string windowName)
        {
            if (!parent)
                parent = GetContainer(UIShowLevel.Default).gameObject;
            GameObject go = Instantiate(GetPrefab(name));
            go.name = windowName;
            go.transform.SetParent(parent.transform, false);
            UIWindow w = go.GetComponent<UIWindow>();
            RegisterWindow(w);
            return w;
        }

        #endregion
    }
}
