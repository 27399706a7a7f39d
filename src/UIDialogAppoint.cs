/*
 * Builds a dialog describing a role: its name, icon, power, place name and a list of all its
 * things. ShowRole fills the dialog and returns it. The two other entry points reuse ShowRole,
 * clear the negative button, and attach the caller's callback to the positive button. They differ
 * only in the text id used for that button.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogAppoint : UIDialog
{
    public ListCtrl list;
    public Image icon;
    public TextCtrl textPower;
    public TextCtrl textPlace;

    public static UIDialogAppoint ShowRole(Role role)
    {
        UIDialogAppoint dialog = App.UI.Show("UIDialogAppoint", null, string.Empty, string.Empty) as UIDialogAppoint;
        dialog.Title = role.Data.Name();
        // The icon name comes from the role's data and is loaded from the Texture/Icon resources
        // folder.
        dialog.icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + role.Data["icon"].AsString());
        dialog.textPower.SetTextFormat(role.Power);
        // The role's "place" value is an id into the "place" config table, and the displayed text
        // is that entry's name.
        JsonObject place = App.Config.GetJson("place", role.Data["place"].AsString());
        dialog.textPlace.SetTextRaw(place.Name());
        // ThingType.None is what this dialog passes to GetThings to fill the list with the role's
        // things.
        List<Thing> things = role.GetThings(Thing.ThingType.None);
        dialog.list.UpdateData(new List<object>(things.ToArray()));
        return dialog;
    }

    public static UIDialogAppoint ShowAppoint(Role role, VoidDelegate cb)
    {
        UIDialogAppoint dialog = ShowRole(role);
        // Passing an empty label and a null callback for the negative button leaves only the
        // confirming button with the callback.
        dialog.SetNegativeButton(string.Empty, null);
        dialog.SetPositiveButton(2004, cb);
        return dialog;
    }

    public static UIDialogAppoint ShowAppointed(Role role, VoidDelegate cb)
    {
        UIDialogAppoint dialog = ShowRole(role);
        dialog.SetNegativeButton(string.Empty, null);
        dialog.SetPositiveButton(2007, cb);
        return dialog;
    }
}
