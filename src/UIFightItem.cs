/*
 * Shows one scheduled fight from a RoleAppoint in a list. If the fight is still pending, it shows
 * the rounds left and starts the fight automatically once the game reaches its round; the "fight"
 * action starts it early after a confirmation dialog. After the fight, a result of 0 moves the
 * game to its next fight, and any other result ends the game.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIFightItem : ListCtrlItem
{
    public Image icon;
    public TextCtrl name;
    public TextCtrl desc;
    public TextCtrl num;
    public GameObject fighted;
    public GameObject btn;

    public override void OnInit()
    {
        RoleAppoint appoint = (RoleAppoint)data;
        JsonObject roleData = appoint.role.Data;
        name.SetTextRaw(roleData.Name());
        desc.SetTextFormat(appoint.role.Power);
        GameSmall game = (GameSmall)GameBase.active;
        string iconName = roleData["icon"].AsString();
        icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + iconName);
        if (!appoint.Fighted)
        {
            // With appoint.round 7 and game.round 5 this shows 2. When the game round reaches 7,
            // the label shows 0 and Fight runs straight away.
            num.SetTextFormat(appoint.round - game.round);
            if (game.round >= appoint.round)
            {
                Fight();
            }
        }
        else
        {
            btn.SetActive(false);
            num.gameObject.SetActive(false);
            fighted.SetActive(true);
        }
    }

    public override void OnReset()
    {
        // Restores the pending visuals, so a reused item does not keep another entry's fought
        // state.
        btn.SetActive(true);
        num.gameObject.SetActive(true);
        fighted.SetActive(false);
    }

    public override void OnSelect(string name)
    {
        if (name == "fight")
        {
            RoleAppoint appoint = (RoleAppoint)data;
            // The fight runs only when the dialog's positive button is pressed.
            UIDialogAppoint.ShowAppointed(appoint.role, () => Fight());
        }
    }

    private void Fight()
    {
        GameSmall game = (GameSmall)GameBase.active;
        RoleAppoint appoint = (RoleAppoint)data;
        int result = game.player.FightAppointed(appoint);
        // The controls are hidden before the result is handled, which matches what OnInit shows
        // for a fought entry.
        btn.SetActive(false);
        num.gameObject.SetActive(false);
        fighted.SetActive(true);
        if (result == 0)
        {
            game.NextFight(false);
        }
        else
        {
            GameBase.active.GameOver("fight");
        }
    }
}
