/*
 * Sets up a canvas that hosts UI windows and registers it with the UI manager at the current
 * container level. On Init it binds the main camera where the render mode needs one, adapts the
 * CanvasScaler to the app's design size, and registers every child window, including inactive
 * ones, as a prefab and as a window. On Active it shows child windows that are visible but not yet
 * showing, and on Remove it unregisters itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Framework
{
    public class UIContainer : BaseScript
    {
        /// <summary>
        /// Each container level occupies a band of 1000 sorting orders, so canvases within one
        /// level can be ordered without reaching the next level.
        /// </summary>
        public const int levelSpan = 1000;
        public static int currentContainerLevel = 0;

        protected Canvas canvas;
        [SerializeField]
        protected RenderMode renderMode = RenderMode.ScreenSpaceCamera;
        [SerializeField]
        protected bool dontDestroy = false;

        public Canvas Canvas
        {
            get { return canvas; }
        }

        public RenderMode RenderMode
        {
            get
            {
                return renderMode;
            }
            set
            {
                renderMode = value;
                canvas.renderMode = value;
            }
        }

        public string Layer
        {
            get
            {
                return canvas.sortingLayerName;
            }
            set
            {
                canvas.sortingLayerName = value;
            }
        }

        /// <summary>
        /// Level 2 sets sortingOrder 2000; reading divides, so a sortingOrder of 2500 still reports
        /// level 2.
        /// </summary>
        public int Level
        {
            get
            {
                return canvas.sortingOrder / levelSpan;
            }
            set
            {
                canvas.sortingOrder = value * levelSpan;
            }
        }

        protected override void Init()
        {
            base.Init();
            
            canvas = GetComponent<Canvas>();
            // Screen-space-camera and world-space canvases need a camera to render; overlay
            // canvases do not.
            switch (RenderMode)
            {
                case RenderMode.ScreenSpaceCamera:
                case RenderMode.WorldSpace:
                    canvas.worldCamera = Camera.main;
                    break;
            }
            
            InitResolution();
            if (dontDestroy)
            {
                DontDestroyOnLoad(gameObject);
            }

            // The static currentContainerLevel decides both the sorting band and the manager slot
            // for this container.
            Level = currentContainerLevel;
            App.UI.AddContainer(this, currentContainerLevel);

            // Passing true includes inactive windows, so hidden windows can still be shown by name
            // later.
            UIWindow[] l = GetComponentsInChildren<UIWindow>(true);

            foreach (UIWindow w in l)
            {
                if (w)
                {
                    App.UI.AddPrefab(w.name, w.gameObject);
                    App.UI.RegisterWindow(w);
                }
            }
        }

        protected override void Active()
        {
            base.Active();

            var l = transform.GetComponentsInChildren<UIWindow>();
            foreach (var w in l)
            {
                if (w.gameObject.activeInHierarchy && !w.IsShowing())
                {
                    App.UI.Show(w, w.Param);
                }
            }
        }

        protected override void Remove()
        {
            base.Remove();
            // Unregistering is skipped until the app has started, so no call reaches App.UI before
            // then.
            if (App.Started)
            {
                App.UI.RemoveContainer(this);
            }
        }

        public void InitResolution()
        {
            if (!initResolution)
            {
                initResolution = true;
                CanvasScaler c = GetComponent<CanvasScaler>();
                Vector2 d = App.Instance.designSize;
                if (c)
                {
                    // A match value of 0 scales by width for landscape or square designs, and 1
                    // scales by height for portrait; for example, a 1280x720 design gives 0. Both
                    // values are rewritten only when the reference resolution differs.
                    if (!c.referenceResolution.Equals(d))
                    {
                        c.referenceResolution = d;
                        c.matchWidthOrHeight = (d.x >= d.y) ? 0 : 1;
                    }
                }
                
                // Expand mode keeps the whole reference area visible when the screen is smaller
                // than the design.
                if (c && Utility2d.IsScreenSmallerThanDesign(CameraResolutionPolicy.CurrentResolutionPolicy))
                {
                    c.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
                }
            }
        }

        public void Clear()
        {
            transform.RemoveChildren();
        }

        public void HideAll()
        {
            int n = transform.childCount;

            // Walks children from last to first, so indices stay valid if hiding detaches a
            // window.
            for (int i = n - 1; i >= 0; i--)
            {
                Transform t = transform.GetChild(i);
                UIWindow w = t.GetComponent<UIWindow>();
                if (w)
                {
                    w.Hide();
                }
            }
        }

        bool initResolution = false;
    }
}
