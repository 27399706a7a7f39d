/*
 * Test window that prints the name of the currently selected UI object when its button handler
 * runs and logs Fire1 presses on each logic update.
 */
using Framework;
using UnityEngine;

namespace FrameworkTest
{
    public class UITestCtrl : UIWindow
    {
        public void OnButtonCtrl()
        {
            print("this is "+UISystem.CurrentSelectedGameObject.name);
        }

        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            if (Common.GetButtonDown("Fire1"))
            {
                print("Fire1 down");
            }
        }
    }
}
