/*
 * Runs a purchase dialog for the thing whose id arrives as the dialog Param. The quantity is held
 * in Num and is always clamped between zero and what the player's money can cover. Confirming
 * deducts the cost and adds the things inside one EventLog block. It then uses them at once,
 * either by drawing a lottery for two specific ids or by calling Use on each copy. Afterwards it
 * raises "pay_money" so money displays refresh.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogBuy : UIDialog
{
    public Image icon;
    public TextCtrl textMoney;
    public InputField input;
    public TextCtrl textName;
    public TextCtrl textDesc;
    /// <summary>
    /// Amount the +/- buttons change the quantity by.
    /// </summary>
    public int stepNum = 1;

    private Role player;
    private JsonObject data;
    private int num;
    private string buyThingId;

    public int Price
    {
        // The configured price is scaled by Thing.moneyRatio and truncated to an int.
        get { return (int)(data["price"].AsInt() * Thing.moneyRatio); }
    }

    public int MaxNum
    {
        // With Money 250 and Price 60 this is 4, and integer division drops the remainder.
        get { return player.Money / Price; }
    }

    public int Num
    {
        get { return num; }
        set
        {
            // Setting 10 with MaxNum 4 stores 4, and the input box is rewritten so it always shows
            // the clamped value.
            num = Mathf.Clamp(value, 0, MaxNum);
            input.text = num.ToString();
        }
    }

    public void OnBtnSub()
    {
        Num -= stepNum;
    }

    public void OnBtnAdd()
    {
        Num += stepNum;
    }

    private void OnEndEdit(string value)
    {
        int parsed;
        if (int.TryParse(value, out parsed))
        {
            Num = parsed;
        }
        else
        {
            // Text that does not parse is replaced by the last valid quantity.
            input.text = num.ToString();
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        buyThingId = Param;
        GameSmall game = (GameSmall)GameBase.active;
        player = game.player;
        data = App.Config.GetJson("thing", buyThingId);
        string iconName = data["icon"].AsString();
        icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + iconName);
        textName.SetTextRaw(data.Name());
        textDesc.SetTextRaw(data.Desc());
        textMoney.SetTextFormat(player.Money);
        // Runs after player and data are set, because the clamp reads MaxNum.
        Num = 1;
    }

    protected override void Init()
    {
        base.Init();
        input.onEndEdit.AddListener(OnEndEdit);
        onBtnPositive = () =>
        {
            // Clamps again because the player's money may have changed since the quantity was last
            // set.
            num = Mathf.Clamp(num, 0, MaxNum);
            if (num > 0)
            {
                player.Money -= num * Price;
                EventLog.Begin();
                player.AddThing(buyThingId, num);
                // Uses no more than were just bought, even when the player already owned copies.
                int useCount = player.GetThingCount(buyThingId);
                useCount = Mathf.Min(useCount, num);
                // Runs inside the EventLog Begin/End pair, so purchase and use are logged
                // together.
                Use(useCount);
                EventLog.End();
                Common.EmitEvent("pay_money");
                UITip.ShowTip(G.F(3063, data.Name(), num), UIShowLevel.Framework);
            }
            else
            {
                // A quantity of zero means nothing is affordable, and C.MoreMoney is called
                // instead.
                C.MoreMoney();
            }
        };
    }

    private void Use(int n)
    {
        // These two ids are spent immediately and turned into money through DrawLottery instead of
        // being used as things.
        if (buyThingId == "3203" || buyThingId == "3204")
        {
            player.RemoveThing(buyThingId, n);
            int prize = buyThingId == "3203" ? DrawLottery(n, 11111, 10000) : DrawLottery(n, 1110111, 1000000);
            if (prize > 0)
            {
                EventLog.Good(G.F(3065, prize), G.S(2075), string.Empty, null, null, null);
                player.Money += prize;
            }
            else
            {
                EventLog.Bad(G.F(3064), G.S(2075), string.Empty, null, null, null);
            }
        }
        else
        {
            // Each use looks up the first thing with this tid again; one that can't be used is skipped.
            for (int i = 0; i < n; i++)
            {
                Thing thing = player.GetThingByTid(buyThingId);
                if (thing.CanUse)
                {
                    thing.Use(null);
                }
            }
        }
    }

    // Each full pool of tickets wins every prize once; the rest are drawn, each prize at most once.
    private static int DrawLottery(int count, int pool, int topPrize)
    {
        // With topPrize 10000, the other two prizes are 1000 and 100.
        int secondPrize = topPrize / 10;
        int thirdPrize = topPrize / 100;
        int total = 0;
        // For count 25000 and pool 11111, fullPools is 2, which adds 2 × 11100 = 22200 and leaves
        // 2778 tickets to draw.
        int fullPools = count / pool;
        if (fullPools > 0)
        {
            total += fullPools * (topPrize + secondPrize + thirdPrize);
            count -= fullPools * pool;
        }
        bool wonTop = false;
        bool wonSecond = false;
        bool wonThird = false;
        for (int i = 0; i < count; i++)
        {
            int roll = Common.RandomValue(pool, 0);
            // Roll 0 wins the top prize, rolls 1 to 10 win the second and rolls 11 to 110 win the
            // third, each at most once per call.
            if (!wonTop && roll < 1)
            {
                wonTop = true;
                total += topPrize;
            }
            else if (!wonSecond && roll >= 1 && roll < 11)
            {
                wonSecond = true;
                total += secondPrize;
            }
            else if (!wonThird && roll >= 11 && roll < 111)
            {
                wonThird = true;
                total += thirdPrize;
            }
            else if (wonTop && wonSecond && wonThird)
            {
                break;
            }
        }
        return total;
    }
}
