/*
 * Shows the DataSystem money balance with buy and import actions. Import is enabled only while the
 * balance is positive. The display refreshes on update and on "pay_money" events.
 */
using Framework;
using UnityEngine.UI;

public class UIMoneyItem : ListCtrlItem
{
    public TextCtrl textNum;
    public Button btnImport;

    public override void OnInit()
    {
        int money = DataSystem.Money;
        // A zero or negative balance hides the amount and disables import.
        textNum.gameObject.SetActive(money > 0);
        btnImport.interactable = money > 0;
        if (money > 0)
        {
            textNum.SetTextFormat(money);
        }
    }

    public override void OnUpdate()
    {
        OnInit();
    }

    public override void OnSelect(string name)
    {
        if (name == "buy")
        {
            C.BuyMoney();
        }
        else if (name == "use" && DataSystem.Money > 0)
        {
            C.ImportMoney();
        }
    }

    private void OnPayMoney(object[] args)
    {
        OnInit();
    }

    protected override void Init()
    {
        base.Init();
        Common.OnEvent("pay_money", OnPayMoney);
    }

    protected override void Remove()
    {
        base.Remove();
        Common.OffEvent("pay_money", OnPayMoney);
    }
}
