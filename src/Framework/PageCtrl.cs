/*
 * Snaps a ScrollRect to whole pages. The page size comes from initPageSize, and the page count per
 * axis is the content size divided by the page size, measured at the end of the frame. A page
 * index maps to a target normalized position. UpdateLogic eases toward that target every frame
 * unless a drag is in progress, and ending a drag picks the nearest page stop. Each change of the
 * current page fires onPage, and Setup runs only once, on first activation or on the first
 * SetCurPage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// 用于控制逻辑上的分页，
    /// 如果是水平滚动，则水平方向为翻页单元
    /// 如果是垂直滚动，则垂直方向为翻页单元
    /// </summary>
    [ExecuteInEditMode]
    [AddComponentMenu("Framework/UI/PageCtrl", 100)]
    public class PageCtrl : BaseCtrl, IBeginDragHandler, IEndDragHandler
    {
        [System.Serializable]
        public class PageEvent : UnityEvent<int> { }

        /// <summary>
        /// ScrollRect
        /// </summary>
        public ScrollRect scrollRect;
        /// <summary>
        /// 第一个页面的尺寸
        /// </summary>
        public Vector2 initPageSize = new Vector2(-1, 0);
        /// <summary>
        /// Page的移动速度
        /// </summary>
        public float moveSpeed = 4;
        /// <summary>
        /// 结束滑动的最终位置
        /// </summary>
        protected Vector2 targetNormalizedPosition = new Vector2(0, 1);
        /// <summary>
        /// 页面总数，x和y都为1时表示一个此页面，x为10 y为1 则此水平翻页组件中有10个页面，大于1时如果是水平的则移动到内容的左边对齐来寻找下一页，
        /// 如果是垂直的则移动到内容的下边对齐来寻找下一页
        /// </summary>
        protected Vector2 pageTotal = Vector2.one;
        /// <summary>
        /// 页面尺寸，如果都为0为单页面，否则支持多个页面排列
        /// </summary>
        protected Vector2 pageSize = new Vector2(-1, 0);
        /// <summary>
        /// 正在被拖拽
        /// </summary>
        private bool dragging;
        /// <summary>
        /// 拖拽开始的位置
        /// </summary>
        private Vector2 startDragPosition = Vector2.zero;
        /// <summary>
        /// 拖拽截至时的敏感度
        /// </summary>
        [Tooltip("Sensitivity of changing page")]
        public float sensitivity = 0;
        /// <summary>
        /// Invoked from UpdateLogic with the new index whenever CurSel differs from the last page
        /// seen.
        /// </summary>
        public PageEvent onPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get
            {
                return TotalPageX * TotalPageY;
            }
        }
        /// <summary>
        /// 横页数
        /// </summary>
        public int TotalPageX
        {
            get
            {
                return Mathf.RoundToInt(pageTotal.x);
            }
        }
        /// <summary>
        /// 竖页数
        /// </summary>
        public int TotalPageY
        {
            get
            {
                return Mathf.RoundToInt(pageTotal.y);
            }
        }

        public int CurSel
        {
            get
            {
                return GetCurPage();
            }
            set
            {
                SetCurPage(value);
            }
        }
        public bool Enabled
        {
            get
            {
                return scrollRect.enabled;
            }
            set
            {
                scrollRect.enabled = value;
            }
        }
        public bool Moving
        {
            get
            {
                var normalizedPos = scrollRect.normalizedPosition;
                // Lerp only approaches the target, so this 0.0001 tolerance on both axes is what
                // marks a move as finished.
                return Mathf.Abs(normalizedPos.x - targetNormalizedPosition.x) > 0.0001 ||
                    Mathf.Abs(normalizedPos.y - targetNormalizedPosition.y) > 0.0001;
            }
        }
        /// <summary>
        /// Keeps at most one measuring coroutine pending at a time.
        /// </summary>
        bool updateTotal;
        /// <summary>
        /// Starts at 0, so onPage does not fire on the first frame when page 0 is selected.
        /// </summary>
        int lastPage;
        public void UpdateTotal()
        {
            if(!updateTotal)
            {
                updateTotal = true;
                StartCoroutine(UpdateTotalCo());
            }
        }

        public virtual void SetCurPage(int i, bool move = true)
        {
            Setup();
            i = Mathf.Clamp(i, 0, TotalPage - 1);
            int pageX = TotalPageX;
            int pageY = TotalPageY;
            int pageIndexX = i % pageX;
            // Pages are numbered row by row from the top, while normalized y is 1 at the top.
            // Example: on a 3 x 2 grid, index 4 gives column 1 and row 2 - 1 - 1 = 0, so the
            // target is (0.5, 0).
            int pageIndexY = pageY - 1 - i / pageX;
            float x = pageX > 1 ? (float)pageIndexX / (pageX - 1) : 0;
            float y = pageY > 1 ? (float)pageIndexY / (pageY - 1) : 0;
            targetNormalizedPosition.Set(x, y);

            // With move false the scroll jumps straight to the target instead of easing there.
            if (!move)
                scrollRect.normalizedPosition = targetNormalizedPosition;
        }
        public T GetPage<T>(int i)
        {
            Transform list = scrollRect.content.transform;
            // Any index out of range, including -1, returns default(T) instead of throwing.
            return (i >= 0 && i < list.childCount) ? list.GetChild(i).GetComponent<T>() : default(T);
        }

        protected virtual int GetCurPage()
        {
            // This reverses SetCurPage. Example: target (0.5, 0) on a 3 x 2 grid gives column 1
            // and row 2 - 1 - 0 = 1, so the page is 1 + 1 * 3 = 4. An axis whose page size is 0
            // contributes 0.
            var x = pageSize.x != 0 ? Mathf.RoundToInt(targetNormalizedPosition.x * (TotalPageX - 1)) : 0;
            var y = pageSize.y != 0 ? (TotalPageY - 1 - Mathf.RoundToInt(targetNormalizedPosition.y * (TotalPageY - 1))) : 0;
            return x + y * TotalPageX;
        }
        /// <summary>
        /// 移动到最近的位置
        /// </summary>
        private void MoveToNear()
        {
            var normalizedPos = scrollRect.normalizedPosition;
            if (sensitivity > 0)
            {
                // Sensitivity pushes the drag further: dragging from 0.2 to 0.3 with sensitivity 2
                // treats the release point as 0.5, so a short swipe can reach the next page.
                normalizedPos += (normalizedPos - startDragPosition) * sensitivity;
            }
            if (pageSize.x > 0)
            {
                int totalPageCountX = Mathf.RoundToInt(pageTotal.x) - 1;
                // Rounds to the nearest page stop; with exactly one page the only stop is 0.
                targetNormalizedPosition.x = totalPageCountX > 0 ? Mathf.Round(normalizedPos.x * totalPageCountX) / totalPageCountX : 0;
                targetNormalizedPosition.x = Mathf.Clamp(targetNormalizedPosition.x, 0, 1);
            }
            else
            {
                targetNormalizedPosition.x = 0;
            }
            if (pageSize.y > 0)
            {
                int totalPageCountY = Mathf.RoundToInt(pageTotal.y) - 1;
                // Example: 5 vertical pages give stops every 0.25, and a release at 0.6 rounds 2.4
                // to 2, giving a target of 0.5.
                targetNormalizedPosition.y = totalPageCountY > 0 ? Mathf.Round(normalizedPos.y * totalPageCountY) / totalPageCountY : 0;
                targetNormalizedPosition.y = Mathf.Clamp(targetNormalizedPosition.y, 0, 1);
            }
            else
            {
                targetNormalizedPosition.y = 0;
            }
        }
        /// <summary>
        /// 更新此组件的高度和宽度为每一个页面的大小
        /// </summary>
        private void UpdatePageSize()
        {
            Vector2 size = GetComponent<RectTransform>().GetSize();
            // -1 means use this control's own rect size on that axis; any other value, including
            // 0, is used as given.
            if (initPageSize.x == -1)
            {
                pageSize.x = size.x;
            }
            else
            {
                pageSize.x = initPageSize.x;
            }
            if (initPageSize.y == -1)
            {
                pageSize.y = size.y;
            }
            else
            {
                pageSize.y = initPageSize.y;
            }

            // A page height of 0 turns paging off on the vertical axis, so the vertical target is
            // pinned to 0.
            if (pageSize.y == 0)
            {
                targetNormalizedPosition.y = 0;
            }
        }

        bool setup;
        void Setup()
        {
            if (!setup)
            {
                setup = true;
                UpdatePageSize();
                UpdateTotal();
            }
        }

        void _UpdateTotal()
        {
            if (scrollRect.content)
            {
                Vector2 contentSize = scrollRect.content.GetSize();
                if (pageSize.x > 0)
                {
                    // The count may be fractional and is rounded later by TotalPageX; content 2000
                    // wide with pages 400 wide gives 5 pages.
                    pageTotal.x = contentSize.x / pageSize.x;
                }
                if (pageSize.y > 0)
                {
                    pageTotal.y = contentSize.y / pageSize.y;
                }
            }
        }
        IEnumerator UpdateTotalCo()
        {
            // Waiting for the end of the frame reads the content size after this frame's layout
            // pass.
            yield return new WaitForEndOfFrame();
            _UpdateTotal();
            updateTotal = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
            startDragPosition = scrollRect.normalizedPosition;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
            MoveToNear();
        }
        protected override void Init()
        {
            base.Init();
            if (!scrollRect)
            {
                scrollRect = GetComponent<ScrollRect>();
            }
        }
        protected override void Active()
        {
            base.Active();
            Setup();
        }

        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            if (!dragging && TotalPage > 0)
            {
                // Each frame closes a fixed share of the remaining gap, deltaTime * moveSpeed:
                // about 6.7 percent at 60 fps with speed 4.
                scrollRect.normalizedPosition = Vector2.Lerp(scrollRect.normalizedPosition, targetNormalizedPosition, Time.deltaTime * moveSpeed);
            }
            int curPage = CurSel;
            if (lastPage != curPage)
            {
                lastPage = curPage;
                if (onPage != null)
                {
                    onPage.Invoke(curPage);
                }
            }
        }
    }
}
