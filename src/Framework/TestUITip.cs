/*
 * A button handler shows the configurable text field as a tip.
 */
using Framework;
using UnityEngine;

namespace Framework
{
    public class TestUITip : BaseScript
    {
        public string text = "this is tip!";

        public void OnBtnTip()
        {
            UITip.ShowTip(text);
        }
    }
}
