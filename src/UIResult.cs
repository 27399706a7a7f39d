using Framework;

/// <summary>
/// Game over: shows the life's summary given as Param; replay and next go back to the game.
/// </summary>
public class UIResult : UIWindow
{
    public TextCtrl textResult;

    public void OnBtnReplay()
    {
        Hide();
        Common.EmitEvent("game_replay");
    }

    public void OnBtnNext()
    {
        Hide();
        Common.EmitEvent("game_next");
    }

    public override void OnShow()
    {
        textResult.SetTextRaw(Param);
    }
}
