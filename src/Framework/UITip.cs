/*
 * Shows a short floating text message. It takes a pooled tip prefab, parents it to the container
 * for the requested level, and lets the window rise, fade and destroy itself. The text is handed
 * over through the static sTip because the window is shown with an empty parameter.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Framework
{
    public class UITip : UIWindow
    {
        public static string sTip = string.Empty;
        static int instanceCount = 0;

        public static void Setup()
        {
            // Registers the pool only once; ShowTip calls this every time, so the first tip needs
            // no separate setup.
            if (!setup)
            {
                GameObject go = App.UI.GetPrefab("UITip");
                Common.PoolRegister("UITip", go);
                setup = true;
            }
        }

        public static void ShowTip(string s, UIShowLevel level = UIShowLevel.Framework)
        {
            sTip = s;
            Setup();
            instanceCount++;
            UIContainer c = App.UI.GetContainer(level);
            
            GameObject go = Common.PoolCreate("UITip");
            go.transform.SetParent(c.transform, false);
            UITip w = go.GetComponent<UITip>();

            App.UI.Show(w, string.Empty);
        }

        public static void ShowTip(int i, UIShowLevel level = UIShowLevel.Framework)
        {
            // Looks up string table entry i and shows it as a tip.
            string s = Common.String(i);
            ShowTip(s, level);
        }

        public Text text;

        string tip;

        public override void OnShow()
        {
            tip = sTip;
            text.text = tip;
            Image bg = GetComponent<Image>();
            RectTransform b = (RectTransform)bg.transform;
            // The text width is its preferred width plus 50, and its height follows the
            // background.
            text.GetComponent<RectTransform>().sizeDelta = new Vector2(text.preferredWidth + 50, b.sizeDelta.y);

            // Three one-second moves to local y 100 run in sequence. The first rises from 0 while
            // both graphics fade in, the second ends by starting a one-second fade-out, and the
            // third destroys the tip. SetUpdate(true) and the unscaled fades keep the animation
            // running when the time scale is zero.
            var s = DOTween.Sequence();
            Transform trans = transform;
            trans.localPosition = Vector3.zero;
            s.Append(trans.DOLocalMoveY(100, 1));
            
                text.GetComponent<CanvasRenderer>().SetAlpha(0);
                text.CrossFadeAlpha(1, 1, true);

                bg.GetComponent<CanvasRenderer>().SetAlpha(0);
                bg.CrossFadeAlpha(1, 1, true);

                var t = trans.DOLocalMoveY(100, 1);
                s.Append(t);
                t.OnComplete(() =>
                {
                    text.CrossFadeAlpha(0, 1, true);
                    bg.CrossFadeAlpha(0, 1, true);
                });
                var t2 = trans.DOLocalMoveY(100f, 1f);
                s.Append(t2);
                s.SetUpdate(true);
                t2.OnComplete(() =>
                {
                    Destroy(gameObject);
                });
        }

        static bool setup = false;
    }
}
