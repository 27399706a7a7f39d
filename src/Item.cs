/*
 * Applies a usable item's effect to a role, chosen by param0 in the item's config data. 0 changes
 * a role property by param2. 1 grants or removes the things listed in param1: all of them, or one
 * chosen by param3 weights. Each change logs its own line, and the item itself is then removed
 * from the role.
 */
using Framework;
using UnityEngine;

public class Item : Thing
{
    public Item() : base() {}
    /// <summary>
    /// A null role means the role holding the item. Unique items are removed by instance id, others
    /// by thing id.
    /// </summary>
    public override void Use(Role role = null)
    {
        if (role == null) {
            role = this.role;
        }
        switch (Data ["param0"].AsInt ())
        {
            case 0:
            {
                var prop = Data["param1"].AsString();
                // AutoUse only chooses text 2081 over 2074. The log shows the amount AddProp
                // returns, and 0 counts as good.
                var n = role.AddProp(prop, Data["param2"].AsInt(), Data["param3"].AsInt() == 1);
                var log = G.F(AutoUse ? 2081 : 2074, Data.Name(), Role.GetPropName(prop), (n >= 0 ? "+" + n.ToString() : n.ToString()));
                if (n >= 0)
                {
                    EventLog.Good(log, G.S(2075));
                }
                else
                {
                    EventLog.Bad(log, G.S(2075));
                }
                break;
            }
            case 1:
            {
                var tids = Data["param1"].AsString();
                var weightText = Data["param3"].AsString();
                int[] weight = null;
                // A param3 of "0" grants every entry of param1. Otherwise the weights must line up
                // with the param1 entries, because the drawn index selects from them.
                if (weightText != "0") {
                    var weightArr = weightText.Split(new char[]{';'});
                    weight = new int[weightArr.Length];
                    for (int i = 0; i < weightArr.Length; i++) {
                        weight[i] = weightArr[i].AsInt();
                    }
                }
                var tps = tids.Split(new char[]{';'});
                if (weight != null) {
                    var index = Common.RandomWeight(weight);
                    var tid = tps[index];
                    tps = new string[]{tid};
                }
                foreach (var tid in tps) {
                    var ta = tid.Split(new char[]{'='});
                    AddThing(role, ta);
                }
                break;
            }
        }
        if (Unique) {
            role.RemoveThing (id);
        } else {
            role.RemoveThing(tid);
        }
    }

    void AddThing(Role role, string[] item) {
        // Entries are "tid", "tid=count" or "tid=min=max". "3001=2=5" rolls 2 to 5, since
        // Random.Range excludes its int upper bound, and "3001" gives 1.
        var count = item.Length > 1 ? item [1].AsInt () : 1;
        if (item.Length > 2) {
            var maxCount = item [2].AsInt ();
            count = Random.Range (count, maxCount + 1);
        }

        // For these two item ids, a rolled 0 ends here with no log. For other items, a 0 is logged
        // as good and changes nothing.
        if (tid == "3203" || tid == "3204") {
            if (count == 0) {
                return;
            }
        }

        var json = App.Config.GetJson ("thing", item [0]);
        var log = G.F (AutoUse ? 2081 : 2074, Data.Name (), BaseObjectUtil.Name (json), count > 0 ? "+" + count.ToString () : count.ToString ());
        var isGood = count >= 0;
        // A param2 of 1 inverts the good/bad colouring.
        if (Data ["param2"].AsInt () == 1) {
            isGood = !isGood;
        }
        if (isGood) {
            EventLog.Good (log, G.S (2075));
        } else {
            EventLog.Bad (log, G.S (2075));
        }

        // A negative count removes that many instead of adding.
        if (count != 0) {
            if (count > 0) {
                role.AddThing (item [0], count);
            } else {
                role.RemoveThing (item [0], -count);
            }
        }
    }
}
