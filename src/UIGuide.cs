/*
 * On hide, advances the guide only when it is at step 1.
 */
using Framework;

public class UIGuide : UIWindow
{
    public override void OnHide()
    {
        if (App.Data.GuideStep == 1)
        {
            App.Data.NextGuide();
        }
    }
}
