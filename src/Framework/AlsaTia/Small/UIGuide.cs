/*
 * Shows the guide pages and links them to the running game. A numeric parameter opens that single
 * page with paging, tabs and the hide button turned off. An empty parameter starts at page 0 with
 * all of them on. If a game has started, showing pauses it and listens for guide_end, and hiding
 * resumes it, drops the listener, stops the skip pulse and calls NextGuide. UpdateLogic polls the
 * page control every frame so the selected guide page is the active one.
 */
using UnityEngine;
using DG.Tweening;
using Framework;

namespace Framework.AlsaTia.Small
{
    public class UIGuide : UIWindow
    {
        public PageCtrl pageCtrl;
        public TabCtrl tabCtrl;
        public GameObject btnSkip;
        public GameObject btnHide;
        /// <summary>
        /// Static, so Guiding reports the state across instances; it is set on show and cleared on
        /// hide.
        /// </summary>
        static bool guiding = false;
        public static bool Guiding
        {
            get
            {
                return guiding;
            }
        }
        /// <summary>
        /// -1 means no page is active yet, so the next UpdateLogic activates whichever page is
        /// selected.
        /// </summary>
        int curPage = -1;
        Sequence skipEffect;
        public void OnPage(int i)
        {
            if (curPage != i)
            {
                // While curPage is -1, GetPage returns null, so the deactivation step is skipped.
                ActivatePage(curPage, false);
                curPage = i;
                ActivatePage(curPage);
            }
        }
        public void ActivatePage(int i, bool b = true)
        {
            var page = pageCtrl.GetPage<UIGuidePage>(i);
            if (page)
            {
                page.Activate(b);
            }
        }

        public override void OnShow()
        {
            SDKSystem.ShowAd(AdsType.Banner, false);
            guiding = true;
            btnSkip.SetActive(false);
            if (Param.Length > 0)
            {
                // int.Parse throws when the parameter is not a whole number.
                int i = int.Parse(Param);
                pageCtrl.SetCurPage(i, false);
                pageCtrl.Enabled = false;
                tabCtrl.gameObject.SetActive(false);
                btnHide.SetActive(false);
            }
            else
            {
                pageCtrl.SetCurPage(0, false);
                pageCtrl.Enabled = true;
                tabCtrl.gameObject.SetActive(true);
                btnHide.SetActive(true);
            }
            if (GameBase.GameStarted)
            {
                GameBase.active.PauseGame(true);
                Common.OnEvent("guide_end", OnGuideEnd);
            }
        }
        public override void OnHide()
        {
            guiding = false;
            if(Framework.App.UI.IsShowing("UIStart"))
            SDKSystem.ShowAd(AdsType.Banner, true);
            ActivatePage(pageCtrl.CurSel, false);
            curPage = -1;
            // Killing the tween leaves the text at whatever scale it had reached, so the scale is
            // reset here by hand.
            btnSkip.transform.FindChild("Text").localScale = Vector3.one;
            DOTween.Kill("skip_effect");
            if (GameBase.GameStarted)
            {
                GameBase.active.PauseGame(false);
                Common.OffEvent("guide_end", OnGuideEnd);
            }
            Framework.App.Data.NextGuide();
        }
        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            if (pageCtrl.CurSel != curPage)
            {
                OnPage(pageCtrl.CurSel);
            }
        }
        void OnGuideEnd(object p)
        {
            if (GameBase.GameStarted)
            {
                btnSkip.SetActive(true);
                Transform skipText = btnSkip.transform.FindChild("Text");
                DOTween.Kill("skip_effect");
                // SetLoops(-1) repeats the pulse without end, and SetUpdate(true) runs it on
                // unscaled time, so it ignores Time.timeScale.
                DOTween.Sequence().Append(skipText.DOScale(Vector3.one * 1.5f, 0.5f))
                    .Append(skipText.DOScale(Vector3.one * 1f, 0.25f))
                    .SetLoops(-1)
                    .SetUpdate(true)
                    .SetId("skip_effect");
                int recordOld = Record.Get("guide", -1);
                // The event argument must be an object array whose first item is a boxed int. Only
                // a higher value is saved, so the stored record never goes down.
                int recordNew = (int)((object[])p)[0];
                if (recordNew > recordOld)
                {
                    Record.Set("guide", recordNew);
                }
            }
        }
    }
}
