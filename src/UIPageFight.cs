/*
 * Shows the player's scheduled fights and current power. When activated, it fetches the
 * appointments, sorts them by round ascending, fills the list, and shows the tip when the list is
 * empty. A "role_set_power" event for the player updates the power label while the page is active.
 */
using System.Collections.Generic;
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;

public class UIPageFight : PageBase
{
    public ListCtrl list;
    public GameObject tip;
    public TextCtrl textPower;

    public override void OnActivate()
    {
        GameSmall game = (GameSmall)GameBase.active;
        List<RoleAppoint> appoints = game.player.GetAppointsExcept(int.MaxValue);
        // Subtraction is used as the comparer, so earlier rounds come first.
        appoints.Sort((a, b) => a.round - b.round);
        list.UpdateData(new List<object>(appoints.ToArray()));
        // Reads the item count after UpdateData, so it reflects the new list.
        tip.SetActive(list.ItemCount == 0);
        textPower.SetTextFormat(game.player.Power);
    }

    private void OnUpdatePower(object[] p)
    {
        Role role = (Role)p[0];
        GameSmall game = (GameSmall)GameBase.active;
        if (role == game.player)
        {
            textPower.SetTextFormat(game.player.Power);
        }
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("role_set_power", OnUpdatePower);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("role_set_power", OnUpdatePower);
    }
}
