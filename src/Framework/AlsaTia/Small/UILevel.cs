/*
 * Shows a paged grid of level buttons taken from the children of levelBtns. Init must run first,
 * because it caches the buttons and computes totalPage, which the arrows wrap around. A level is
 * unlocked when its number is at most GetScore("0") + 1. Setting Page relabels the buttons, hides
 * those past totalLevel and refreshes the star fill, and a button press maps its slot and the
 * current page back to a level id.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

namespace Framework.AlsaTia.Small
{
    public class UILevel : UIWindow
    {
        public Transform levelBtns;
        public Text textPage;
        public TextCtrl textTitle;
        public int totalLevel;

        Transform[] btns;
        int page = -1;
        int totalPage = 0;
        /// <summary>
        /// Setting Page always reruns UpdatePage, but ShowPage runs only when the page actually
        /// changes.
        /// </summary>
        public int Page { get { return page; } set { SetPage(value); } }
        public int PageSize { get { return levelBtns.childCount; } }

        public void OnBtnPrev()
        {
            // Example: on page 0 of 5, -1 % 5 is -1 in C#, and adding 5 gives page 4.
            int p = (page - 1) % totalPage;
            if (p < 0)
            {
                p += totalPage;
            }
            if (p >= 0)
            {
                Page = p;
            }
        }
        public void OnBtnNext()
        {
            // Example: on page 4 of 5, (4 + 1) % 5 wraps round to page 0.
            int p = (page + 1) % totalPage;
            if (p <= totalPage - 1)
            {
                Page = p;
            }
        }
        public void OnBtnLevel()
        {
            var go = UISystem.CurrentSelectedGameObject;
            // Example: if GetIndex yields 2 on page 1 with 15 buttons, the level id is 2 + 15 + 1
            // = 18.
            int id = go.name.GetIndex() + page * PageSize + 1;
            int maxOpened = GameBase.GetScore("0") + 1;
            // Level ids up to totalLevel start; otherwise a dialog is shown.
            if (id <= totalLevel)
            {
                this.Hide();
                var param = id.ToString() + ";0";

                App.UI.Show("UIGame", param);
            }
            else
            {
                UIDialog.ShowDialog1(1011, 1012, 0, ()=> {
                    SDKSystem.ShowComment();
                }, UIShowLevel.Default);
            }
        }

        private void TryLevel(int id)
        {
            if (id <= 0)
                return;
            int maxOpened = GameBase.GetScore("0") + 1;
            if (id <= maxOpened)
            {
                this.Hide();
                var param = id.ToString() + ";0";
                App.UI.Show("game", param);
            }
            else
            {
                UITip.ShowTip(string.Format(Common.String(1013), id), UIShowLevel.Framework);
            }
        }

        void SetPage(int p)
        {
            if (page != p)
            {
                page = p;
                ShowPage();
            }
            UpdatePage();
        }
        void ShowPage()
        {
            int maxOpened = GameBase.GetScore("0") + 1;
            // Example: PageSize 15 on page 2 gives startLevel 31, so the slots show levels 31 to
            // 45.
            int startLevel = page * PageSize + 1;
            for (int i = 0; i < btns.Length; ++i)
            {
                var trans = btns[i];
                if (startLevel + i <= totalLevel)
                {
                    trans.gameObject.SetActive(true);
                    trans.FindChild("Text").GetComponent<Text>().text = (i + startLevel).ToString();
                    trans.GetComponent<Button>().interactable = i + startLevel <= maxOpened;
                }
                else
                {
                    trans.gameObject.SetActive(false);
                }
            }
            textPage.text = (page + 1).ToString();
        }
        void UpdatePage()
        {
            int maxOpened = GameBase.GetScore("0") + 1;
            int startLevel = page * PageSize + 1;
            for (int i = 0; i < btns.Length; ++i)
            {
                var trans = btns[i];
                if (startLevel + i <= totalLevel)
                {
                    bool opened = i + startLevel <= maxOpened;
                    trans.GetComponent<Button>().interactable = opened;
                    var img = trans.GetComponent<Image>();
                    img.fillAmount = 1;
                    if (opened)
                    {
                        int star = Record.Get("star" + (i + startLevel), 0);
                        if (star >= 1)
                        {
                            // An unlocked level with 1 to 3 stars fills a third of the image per
                            // star; a level with 0 stars, or a locked level, stays full.
                            img.fillAmount = star / 3f;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 窗口显示的时候
        /// </summary>
        public override void OnShow()
        {
            int maxOpen = GameBase.GetScore("0");
            // Example: score 20 with PageSize 15 gives page (20 - 1) / 15 = 1. Score 0 gives -1 /
            // 15 = 0, because integer division truncates toward zero.
            int initPage = (maxOpen - 1) / PageSize;
            Page = initPage;
        }
        /// <summary>
        /// 窗口隐藏的时候
        /// </summary>
        public override void OnHide()
        {
        }
        protected override void Init()
        {
            base.Init();

            int count = levelBtns.childCount;
            btns = new Transform[count];
            for (int i = 0; i < count; ++i)
            {
                btns[i] = levelBtns.GetChild(i);
            }
            // Ceiling division: 31 levels on 15 buttons gives 30 / 15 + 1 = 3 pages.
            totalPage = (totalLevel - 1) / count + 1;
        }
    }
}
