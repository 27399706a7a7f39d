/*
 * Builds and shows a modal dialog with a title, a body text and up to three optional buttons
 * (negative, neutral, positive), plus a static helper G that forwards short string lookups and
 * formatting to Common. CreateDialog asks App.UI to instantiate the "UIDialog" window in the
 * container for a show level, under a unique name. The ShowDialog overloads then fill in content,
 * title and buttons through the chainable setters. Each button handler hides the window first and
 * then invokes the callback stored for it. OnShow plays a short scale-up animation each time the
 * window appears.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    /// <summary>
    /// 全局封装，方便使用
    /// </summary>
    public static class G
    {
        /// <summary>
        /// Looks up a localized string by id through Common; the int overload below does the same
        /// for numeric ids.
        /// </summary>
        public static string S(string id)
        {
            return Common.String(id);
        }

        public static string S(int id)
        {
            return Common.String(id);
        }

        /// <summary>
        /// Formats through Common rather than string.Format, so the format argument may itself be
        /// resolved by Common.
        /// </summary>
        public static string F(string format, params object[] args)
        {
            return Common.StringFormat(format, args);
        }

        public static string F(int formatId, params object[] args)
        {
            return Common.StringFormat(formatId, args);
        }
    }

    public class UIDialog : UIWindow
    {
        public GameObject btnNegative;
        public GameObject btnNeutral;
        public GameObject btnPositive;
        public TextCtrl textNegative;
        public TextCtrl textNeutral;
        public TextCtrl textPositive;
        public TextCtrl textTitle;
        public TextCtrl textContent;
        public RectTransform background;
        public bool touchHide = false;
        public Image hideImage;

        #region 属性

        public string Title
        {
            set { textTitle.SetTextRaw(value); }
        }

        public string Content
        {
            // After setting the text, the content rect keeps its width and takes the text's
            // preferred height, e.g. a 400x50 rect whose text needs 120 becomes 400x120.
            set
            {
                textContent.SetTextRaw(value);
                RectTransform contentRect = (RectTransform)textContent.transform;
                Vector2 size = contentRect.GetSize();
                size.y = textContent.t.preferredHeight;
                contentRect.SetSize(size);
            }
        }

        public Vector2 BackgroundSize
        {
            set { SetBackgroundSize(value); }
        }

        /// <summary>
        /// Only stores the flag; unlike SetTouchHide it leaves hideImage's alpha unchanged.
        /// </summary>
        public bool TouchHide
        {
            set { touchHide = value; }
        }

        #endregion

        protected VoidDelegate onBtnNegative;
        protected VoidDelegate onBtnNeutral;
        protected VoidDelegate onBtnPositive;
        protected VoidDelegate onBtnHide;

        /// <summary>
        /// Static and only ever incremented, so every dialog in the session gets a distinct name:
        /// UIDialog0, UIDialog1, and so on.
        /// </summary>
        static int instanceCount = 0;

        public static UIDialog CreateDialog(UIShowLevel level = UIShowLevel.Default)
        {
            // Post-increment: the first dialog gets id 0, and the counter then holds 1.
            int newId = instanceCount++;
            UIContainer container = App.UI.GetContainer(level);
            UIWindow window = App.UI.Show("UIDialog", container.gameObject, "UIDialog" + newId, string.Empty);
            window.closeWhenHide = true;
            // The "as" cast yields null if the shown window is not a UIDialog.
            return window as UIDialog;
        }

        public static UIDialog ShowDialog(
            string content,
            string title = "",
            string neg = null,
            VoidDelegate cbNeg = null,
            string net = null,
            VoidDelegate cbNet = null,
            string pos = null,
            VoidDelegate cbPos = null,
            UIShowLevel level = UIShowLevel.Default)
        {
            UIDialog dialog = CreateDialog(level);
            dialog.Content = content;
            // A null or empty title leaves whatever title text the window already has.
            if (title != null && title.Length > 0)
                dialog.Title = title;
            // A null label skips the button, so it is not activated here, while an empty label
            // activates it with its existing text.
            if (neg != null)
                dialog.SetNegativeButton(neg, cbNeg);
            if (net != null)
                dialog.SetNeutralButton(net, cbNet);
            if (pos != null)
                dialog.SetPositiveButton(pos, cbPos);
            return dialog;
        }

        public static UIDialog ShowDialog(
            int content,
            int title = -1,
            int neg = -1,
            VoidDelegate cbNeg = null,
            int net = -1,
            VoidDelegate cbNet = null,
            int pos = -1,
            VoidDelegate cbPos = null,
            UIShowLevel level = UIShowLevel.Default)
        {
            UIDialog dialog = CreateDialog(level);
            dialog.Content = Common.String(content);
            // Title ids must be positive; 0 or -1 leaves the title untouched.
            if (title > 0)
                dialog.Title = Common.String(title);
            // Button ids follow three cases: negative skips the button, 0 activates it with its
            // existing label, and a positive id sets the looked-up text. For example,
            // ShowDialog2's defaults neg=0 and pos=0 show both buttons with default labels, while
            // net stays -1 and remains unset.
            if (neg >= 0)
                dialog.SetNegativeButton((neg == 0) ? null : (Common.String(neg)), cbNeg);
            if (net >= 0)
                dialog.SetNeutralButton((net == 0) ? null : (Common.String(net)), cbNet);
            if (pos >= 0)
                dialog.SetPositiveButton((pos == 0) ? null : (Common.String(pos)), cbPos);
            return dialog;
        }

        /// <summary>
        /// 两个按钮的时候，第二个是确定的
        /// </summary>
        public static UIDialog ShowDialog2(
            int content,
            int title = -1,
            int neg = 0,
            VoidDelegate cbNeg = null,
            int pos = 0,
            VoidDelegate cbPos = null,
            UIShowLevel level = UIShowLevel.Default)
        {
            // The neutral id is left at its default of -1, so this overload never touches the
            // neutral button.
            return ShowDialog(content, title: title, neg: neg, cbNeg: cbNeg, pos: pos, cbPos: cbPos, level: level);
        }

        public static UIDialog ShowDialog2(
            string content,
            string title = null,
            string neg = "",
            VoidDelegate cbNeg = null,
            string pos = "",
            VoidDelegate cbPos = null,
            UIShowLevel level = UIShowLevel.Default)
        {
            // The default empty labels activate both buttons with their existing text; net stays
            // null and is skipped.
            return ShowDialog(content, title: title, neg: neg, cbNeg: cbNeg, pos: pos, cbPos: cbPos, level: level);
        }

        /// <summary>
        /// 一个按钮（确定）
        /// </summary>
        public static UIDialog ShowDialog1(
            int content,
            int title = -1,
            int net = 0,
            VoidDelegate cbNet = null,
            UIShowLevel level = UIShowLevel.Default)
        {
            // Only the neutral button is configured, and its default id 0 shows it with its
            // existing label.
            return ShowDialog(content, title: title, net: net, cbNet: cbNet, level: level);
        }

        /// <summary>
        /// 一个按钮（确定）
        /// </summary>
        public static UIDialog ShowDialog1(
            string content,
            string title = null,
            string net = "",
            VoidDelegate cbNet = null,
            UIShowLevel level = UIShowLevel.Default)
        {
            return ShowDialog(content, title: title, net: net, cbNet: cbNet, level: level);
        }

        public UIDialog SetNegativeButton(string s, VoidDelegate cb)
        {
            // Activates the button and replaces any earlier callback; an empty or null label keeps
            // the current text. It returns this for chaining.
            btnNegative.SetActive(true);
            if (s != null && s.Length > 0)
                textNegative.SetTextRaw(s);
            onBtnNegative = cb;
            return this;
        }

        public UIDialog SetNegativeButton(int id, VoidDelegate cb)
        {
            return SetNegativeButton(Common.String(id), cb);
        }

        public UIDialog SetNeutralButton(string s, VoidDelegate cb)
        {
            btnNeutral.SetActive(true);
            if (s != null && s.Length > 0)
                textNeutral.SetTextRaw(s);
            onBtnNeutral = cb;
            return this;
        }

        public UIDialog SetNeutralButton(int id, VoidDelegate cb)
        {
            return SetNeutralButton(Common.String(id), cb);
        }

        public UIDialog SetPositiveButton(string s, VoidDelegate cb)
        {
            btnPositive.SetActive(true);
            if (s != null && s.Length > 0)
                textPositive.SetTextRaw(s);
            onBtnPositive = cb;
            return this;
        }

        public UIDialog SetPositiveButton(int id, VoidDelegate cb)
        {
            return SetPositiveButton(Common.String(id), cb);
        }

        public UIDialog SetBackgroundSize(Vector2 size)
        {
            background.sizeDelta = size;
            return this;
        }

        public UIDialog SetTouchHide(bool b)
        {
            touchHide = b;
            Color c = hideImage.color;
            // The overlay is fully transparent when a touch outside closes the dialog, and
            // half-transparent otherwise.
            c.a = b ? 0f : 0.5f;
            hideImage.color = c;
            return this;
        }

        public UIDialog SetHideCallback(VoidDelegate cb)
        {
            onBtnHide = cb;
            return this;
        }

        public void OnBtnNegative()
        {
            // Hide runs before the callback, so the callback always runs with the dialog already
            // hidden; a null callback just hides it.
            Hide();
            if (onBtnNegative != null)
                onBtnNegative();
        }

        public void OnBtnNeutral()
        {
            Hide();
            if (onBtnNeutral != null)
                onBtnNeutral();
        }

        public void OnBtnPositive()
        {
            Hide();
            if (onBtnPositive != null)
                onBtnPositive();
        }

        public void OnBtnHide()
        {
            // Touches on the background are ignored unless touchHide is set, so the hide callback
            // fires only in that case.
            if (touchHide)
            {
                Hide();
                if (onBtnHide != null)
                    onBtnHide();
            }
        }

        public override void OnShow()
        {
            // The window starts at 80% scale and eases out to full size over 0.25 seconds.
            transform.localScale = UnityEngine.Vector3.one * 0.8f;
            transform.DOScale(1f, 0.25f).SetEase(Ease.OutQuad);
        }
    }
}
