/*
 * Moves money from DataSystem.Money into the active game's player. The amount is kept between zero
 * and the DataSystem balance, with buttons stepping by 10 and typed text parsed on end of edit.
 * Confirming subtracts the amount on one side, adds it on the other, and raises "pay_money".
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine;
using UnityEngine.UI;

public class UIDialogMoney : UIDialog
{
    public Image icon;
    public TextCtrl textMoney;
    public InputField input;

    private int useMoney;

    public int UseMoney
    {
        get { return useMoney; }
        set
        {
            // Clamped to the DataSystem balance, so OnShow's 1000 becomes 350 when only 350 is
            // available.
            useMoney = Mathf.Clamp(value, 0, DataSystem.Money);
            input.text = useMoney.ToString();
        }
    }

    public void OnBtnSub()
    {
        UseMoney -= 10;
    }

    public void OnBtnAdd()
    {
        UseMoney += 10;
    }

    private void OnEndEdit(string value)
    {
        int parsed;
        if (int.TryParse(value, out parsed))
        {
            UseMoney = parsed;
        }
        else
        {
            input.text = useMoney.ToString();
        }
    }

    protected override void Active()
    {
        base.Active();
        JsonObject moneyData = App.Config.GetJson("thing", Thing.moneyId);
        string iconName = moneyData["icon"].AsString();
        // The icon is set in Active from the config entry for Thing.moneyId.
        icon.sprite = Resources.Load<Sprite>("Texture/Icon/" + iconName);
    }

    public override void OnShow()
    {
        base.OnShow();
        textMoney.SetTextFormat(DataSystem.Money);
        UseMoney = 1000;
    }

    protected override void Init()
    {
        base.Init();
        input.onEndEdit.AddListener(OnEndEdit);
        onBtnPositive = () =>
        {
            // Re-clamps because the balance may have changed while the dialog was open. A zero
            // amount makes the confirm do nothing.
            useMoney = Mathf.Clamp(useMoney, 0, DataSystem.Money);
            if (useMoney > 0)
            {
                DataSystem.Money -= useMoney;
                GameSmall game = (GameSmall)GameBase.active;
                game.player.Money += useMoney;
                Common.EmitEvent("pay_money");
                UITip.ShowTip(G.F(2093, useMoney), UIShowLevel.Framework);
            }
        };
    }
}
