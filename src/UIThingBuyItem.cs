/*
 * Shop row built on UIThingItem. It shows a thing's price instead of its count, and on "use" it
 * buys the thing when the player's money covers the price.
 */
using Framework;

public class UIThingBuyItem : UIThingItem
{
    public override void OnInit()
    {
        base.OnInit();
        var thing = data as Thing;

        // Base OnInit hides this button when the data's "use" field is "0" or the thing isn't the
        // player's, so the shop row turns it back on.
        GetChild<Framework.ButtonCtrl>("use").gameObject.SetActive(true);
        num.SetTextFormat(thing.Price);
    }

    public override void OnReset()
    {
        base.OnReset();
    }

    public override void OnSelect(string name)
    {
        var thing = data as Thing;
        if (name == "use")
        {
            var small = (Framework.AlsaTia.Small.GameSmall)Framework.AlsaTia.GameBase.active;
            var jo = thing.Data;
            var price = thing.Price;

            if (small.player.Money >= price)
            {
                // When "multi" is 0, the purchase completes here: the price is deducted, one copy
                // is added, and that new copy is used at once if it can be used. Other values go
                // to C.BuyThings.
                if (jo["multi"].AsInt() == 0)
                {
                    small.player.Money -= price;
                    thing = small.player.AddThing(jo["id"].AsString(), 1);

                    UITip.ShowTip(G.F(2069, jo.Name()));
                    if (thing.CanUse)
                        thing.Use(null);
                }
                else
                {
                    C.BuyThings(thing.tid);
                }
            }
            else
            {
                C.MoreMoney();
            }
        }
    }
}
