/*
 * Lists the player's things filtered by the selected tab's type flags, in a fixed sort order. It
 * rebuilds the list when activated, when the tab changes, and when a "role_set_thing" event
 * touches a matching thing of the player.
 */
using System.Collections.Generic;
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;

public class UIPageBag : PageBase
{
    public ListCtrl list;

    /// <summary>
    /// Used as a bit mask, so one thing type can match several tabs.
    /// </summary>
    private Thing.ThingType currentType = Thing.ThingType.AllExceptSkill;

    public override void OnActivate()
    {
        ShowType();
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("role_set_thing", OnRoleSetThing);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("role_set_thing", OnRoleSetThing);
    }

    private void OnRoleSetThing(object[] args)
    {
        Role role = (Role)args[0];
        Thing thing = (Thing)args[1];
        GameSmall game = (GameSmall)GameBase.active;
        // Refreshes only for the player's own things and only when the thing's type shares a bit
        // with the current filter.
        if (game.player == role && (thing.type & currentType) != 0)
        {
            ShowType();
        }
    }

    public void OnTab(int i)
    {
        currentType = TabType(i);
        ShowType();
    }

    /// <summary>The thing types a tab shows (the shop filters the same way).</summary>
    public static Thing.ThingType TabType(int i)
    {
        // Tab 0 and any unmatched index fall back to AllExceptSkill.
        Thing.ThingType type = Thing.ThingType.AllExceptSkill;
        switch (i)
        {
            case 1:
                type = Thing.ThingType.Equipment;
                break;
            case 2:
                type = Thing.ThingType.Item;
                break;
            case 3:
                type = Thing.ThingType.RoleState;
                break;
        }
        return type;
    }

    private void ShowType()
    {
        GameSmall game = (GameSmall)GameBase.active;
        List<Thing> things = game.player.GetThings(currentType);
        things.Sort((a, b) =>
        {
            if (a.type != b.type)
            {
                // Things are grouped first by the numeric value of their type.
                return (int)a.type - (int)b.type;
            }
            int left = 0;
            int right = 0;
            switch (a.type)
            {
                case Thing.ThingType.Equipment:
                    // The operands are swapped here, so equipment is ordered by param1 descending;
                    // for example, 30 comes before 10.
                    left = b.Data["param1"].AsInt();
                    right = a.Data["param1"].AsInt();
                    break;
                case Thing.ThingType.RoleState:
                    // Role states are ordered by param5 ascending.
                    left = a.Data["param5"].AsInt();
                    right = b.Data["param5"].AsInt();
                    break;
            }
            if (left != right)
            {
                return left - right;
            }
            // Ties fall back to the numeric tid, ascending, which makes the order stable across
            // refreshes.
            return a.tid.AsInt() - b.tid.AsInt();
        });
        list.UpdateData(new List<object>(things.ToArray()));
    }
}
