/*
 * Collects the user's name, sex and head icon, then saves them to App.Data and advances the guide.
 * Picking a sex rerolls a random icon for that choice. The name starts as a random one from
 * RoleSystem.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogUserEdit : UIWindow
{
    public Dropdown sex;
    public InputField name;
    public Image head;

    private string icon;

    public void OnBtnRandomIcon()
    {
        // Rerolls the icon for the currently selected sex.
        OnSex(sex.value);
    }

    public void OnBtnRandomName()
    {
        name.text = RoleSystem.active.RandomName;
    }

    public void OnBtnNeutral()
    {
        App.Data.UserName = name.text;
        App.Data.UserSex = sex.value;
        App.Data.UserIcon = icon;
        // The values are stored before hiding, so the "user_edit" event raised in OnHide sees
        // them.
        Hide();
        App.Data.NextGuide();
        // NextGuide runs before Guide(1), so the guide step moves on first.
        App.Data.Guide(1);
    }

    protected override void Active()
    {
        base.Active();
        List<string> options = new List<string>
        {
            G.S(2097),
            G.S(2098),
        };
        sex.AddOptions(options);
        sex.onValueChanged.AddListener(OnSex);
        sex.value = 0;
        // Called directly as well, so an icon is chosen before any dropdown change.
        OnSex(0);
        name.text = RoleSystem.active.RandomName;
    }

    public override void OnHide()
    {
        Common.EmitEvent("user_edit");
    }

    private void OnSex(int i)
    {
        icon = RoleSystem.active.RandomIcon(i);
        head.sprite = Resources.Load<Sprite>("Texture/Icon/" + icon);
    }
}
