using UnityEngine;

namespace Framework
{
    /// <summary>
    /// A window is shown and hidden through UISystem. One that becomes active by itself (placed
    /// active in a scene, or set active later) shows itself.
    /// </summary>
    public class UIWindow : BaseScript
    {
        public bool closeWhenHide = false;
        [SerializeField]
        protected string param = string.Empty;
        internal bool showing = false;

        public string Param
        {
            get { return param; }
            set { param = value; }
        }

        public bool IsShowing()
        {
            return showing;
        }

        public void Hide()
        {
            App.UI.Hide(this);
        }

        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
        }

        public void OnOK()
        {
            Hide();
        }

        public void OnCancel()
        {
            Hide();
        }

        protected override void Active()
        {
            base.Active();
            if (!showing)
            {
                App.UI.Show(this, Param);
            }
        }

        protected override void Enable(bool en)
        {
            base.Enable(en);
            // Before Start, Active shows it.
            if (en && __active && !showing)
            {
                App.UI.Show(this, Param);
            }
        }
    }
}
