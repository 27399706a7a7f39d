/*
 * List row that renders one Thing: its name, description, count, icon and a "use" button. OnInit
 * fills the row and, for equipment the active player owns, subscribes to the "equip" event.
 * OnReset undoes that subscription and restores the original text ids, so a reused row starts from
 * its initial labels. OnSelect equips, unequips or uses the thing.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIThingItem : ListCtrlItem
{
    public Image icon;
	public TextCtrl name;
	public TextCtrl desc;
	public TextCtrl num;

	public TextCtrl btnName;
    public GameObject on;

    /// <summary>
    /// These text ids are captured on the first init so OnReset can restore labels that OnInit
    /// overwrites with formatted values. An empty value means nothing has been captured yet.
    /// </summary>
    private string numInitTextId = string.Empty;
    private string btnInitTextId = string.Empty;

    public int ButtonName
    {
        // The int is passed to SetText as a text id. Nothing happens when no button label is
        // assigned.
        set
        {
            if (btnName)
            {
                btnName.SetText(value);
            }
        }
    }

	public override void OnInit()
	{
        var small = (GameSmall)GameBase.active;
        if (numInitTextId.Length == 0 && num)
        {
            numInitTextId = num.textId;
        }
        if (btnInitTextId.Length == 0 && btnName)
        {
            btnInitTextId = btnName.textId;
        }
        var thing = data as Thing;

        var jo = thing.Data;
        name.SetTextRaw(jo.Name());
        desc.SetTextRaw(thing.Desc);
        num.SetTextFormat(thing.count);

        // The button stays visible only when the data's "use" field isn't "0" and the thing
        // belongs to the active player.
        var use = jo["use"].AsString() != "0";
        if (!use || thing.role != small.player)
        {
            GetChild<ButtonCtrl>("use").gameObject.SetActive(false);
        }

        var icon = thing.Icon;
        // Loads the sprite from Resources under Texture/Icon. If the asset is missing, the image
        // is left with no sprite.
        this.icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + icon);

        switch (thing.type)
        {
            case Thing.ThingType.Equipment:
                if (thing.role == small.player)
                {
                    var eq = thing as Equipment;

                    ButtonName = eq.IsOn ? 2065 : 2064;
                    this.on.SetActive(eq.IsOn);
                    num.SetTextFormatId(2015, eq.Power);
                    // Every subscribed row receives each "equip" event, and OnEquipChange keeps
                    // only its own thing. OnReset must unsubscribe under the same conditions.
                    Common.OnEvent("equip", OnEquipChange);
                }
                break;
            case Thing.ThingType.RoleState:
                if (thing.role == small.player)
                {
                    var state = thing as RoleState;
                    if (state.SubType == (int)RoleStateSubType.Power)
                    {
                        num.SetTextFormatId(2015, state.UpdatePower());
                    }
                }
                break;
        }
	}

	public override void OnReset()
	{
        var thing = data as Thing;
        var small = (GameSmall)GameBase.active;
        if (thing.role == small.player)
        {
            var type = thing.type;
            switch(type)
            {
                case Thing.ThingType.Equipment:
                    Framework.Common.OffEvent("equip", OnEquipChange);
                    break;
            }
        }
        GetChild<Framework.ButtonCtrl>("use").gameObject.SetActive(true);
        if (on) on.SetActive(false);

        // Restoring the captured ids undoes the count, power or price formatting from OnInit
        // before the row is reused.
        if (numInitTextId.Length > 0)
        {
            num.SetText(numInitTextId);
        }
        if (btnInitTextId.Length > 0)
        {
            ButtonName = btnInitTextId.AsInt();
        }
	}

	public override void OnSelect(string name)
	{
        var thing = data as Thing;
        if (name == "use")
        {
            var type = thing.type;
            switch (type)
            {
                case Thing.ThingType.Equipment:
                    var eq = thing as Equipment;
                    eq.Equip(!eq.IsOn);

                    // The tip with the power value appears only after equipping, not after
                    // unequipping.
                    if (eq.IsOn)
                    {
                        var str = G.F(2025, eq.Power);
                        UITip.ShowTip(str);
                    }
                    break;
                case Thing.ThingType.Item:
                    thing.Use(null);
                    break;
            }
        }
	}

	void OnEquipChange(params object[] args)
	{
		var thing = data as Thing;
		var eq = args[0] as Equipment;

		// This reference check makes only the row showing the changed equipment refresh its label
		// and indicator.
		if (eq == thing)
		{
            ButtonName = eq.IsOn ? 2065 : 2064;
            this.on.SetActive(eq.IsOn);
		}
	}
}
