/*
 * Toggles game sound and shows an overlay while it is off. Turning sound back on restarts music
 * when a game is active.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;

public class UIDialogSet : UIWindow
{
    public GameObject imageSoundDisable;

    public void OnBtnSound()
    {
        App.Sound.Enabled = !App.Sound.Enabled;
        imageSoundDisable.SetActive(!App.Sound.Enabled);
        if (App.Sound.Enabled)
        {
            GameSmall game = (GameSmall)GameBase.active;
            // The cast yields null outside a small game, and the Unity object check then skips the
            // music.
            if (game)
            {
                game.PlayMusic();
            }
        }
    }

    public override void OnShow()
    {
        imageSoundDisable.SetActive(!App.Sound.Enabled);
    }
}
