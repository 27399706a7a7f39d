/*
 * Activation opens a one-button dialog whose OK shows a tip and then a two-button dialog. Choosing
 * Cancel there calls Active again, which restarts the whole sequence.
 */
using UnityEngine;

namespace Framework
{
    public class TestUIDialog : BaseScript
    {
        protected override void Active()
        {
            base.Active();
            UIDialog.ShowDialog1("test ShowDialog1", "tip", "OK", () => {
                UITip.ShowTip("this is a test!");
                UIDialog.ShowDialog2("test ShowDialog2", "tip", "Cancel", () => {
                    Active();
                    UITip.ShowTip("this is a cancel!");
                }, "OK", () => {
                    UITip.ShowTip("this is an ok!");
                });
            });
        }
    }
}
