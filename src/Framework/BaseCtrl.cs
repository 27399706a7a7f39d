/*
 * Base class for UI controls. Init subscribes each control to the language-change event and Remove
 * unsubscribes it, routing the event to the overridable OnChangeLanguage. Window finds the owning
 * window by walking up the hierarchy. The two static helpers add a layout component only when it
 * is missing, and otherwise return the existing one unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Framework
{
    /// <summary>
    /// UI 控件基类
    /// </summary>
    public class BaseCtrl : BaseScript
    {
        private UIWindow _window;
        protected override void Init()
        {
            base.Init();
            Common.OnEvent(Common.eventChangeLanguage, OnChangeLanguage);
        }
        protected override void Remove()
        {
            base.Remove();
            Common.OffEvent(Common.eventChangeLanguage, OnChangeLanguage);
        }
        protected virtual void OnChangeLanguage(object[] args) { }
        public UIWindow Window
        {
            get
            {
                if (!_window)
                {
                    Transform p = transform;
                    // Walks up from this transform until a parent has a UIWindow. A found window
                    // is cached, but a null result is searched again on the next access.
                    while (p && !(_window = p.GetComponent<UIWindow>()))
                    {
                        p = p.parent;
                    }
                }
                return _window;
            }
        }
        public static ContentSizeFitter FitContentSize(GameObject go)
        {
            ContentSizeFitter fitter = go.GetComponent<ContentSizeFitter>();
            if (!fitter)
            {
                fitter = go.AddComponent<ContentSizeFitter>();
                fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            return fitter;
        }
        public static LayoutElement AddLayoutElement(GameObject go)
        {
            LayoutElement le = go.GetComponent<LayoutElement>();
            if (!le)
            {
                RectTransform rt = go.GetComponent<RectTransform>();
                Vector2 size = rt.GetSize();
                // The anchors are collapsed to Common.vector2Center and the measured size is
                // written back to sizeDelta, so the element keeps its size. The layout element is
                // then given that same size as its preferred size.
                rt.anchorMin = rt.anchorMax = Common.vector2Center;
                rt.sizeDelta = size;
                le = go.AddComponent<LayoutElement>();
                le.preferredWidth = size.x;
                le.preferredHeight = size.y;
            }
            return le;
        }
    }
}
