/*
 * Test hook that writes slide control events into a debug flag: a slide posts its value as text
 * and a double click posts a fixed label.
 */
using Framework;
using UnityEngine;

namespace Framework
{
    public class TestSlideCtrl : BaseScript
    {
        public SlideCtrl slideCtrl;

        protected override void Init()
        {
            base.Init();

            slideCtrl.onSlide.AddListener(d => {
                UIDebug.Flag0 = d.ToString();
            });
            slideCtrl.onDoubleClick.AddListener(() => {
                UIDebug.Flag0 = "double click";
            });
        }
    }
}
