using Framework;

/// <summary>
/// Shown while the game is paused; resume continues it, replay starts a new life.
/// </summary>
public class UIPause : UIWindow
{
    public void OnBtnResume()
    {
        Hide();
        Common.EmitEvent("game_resume");
    }

    public void OnBtnReplay()
    {
        Hide();
        // Resumed first, since restarting leaves the game paused.
        Common.EmitEvent("game_resume");
        Common.EmitEvent("game_replay");
    }
}
