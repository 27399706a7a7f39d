/*
 * Static shortcuts for money and shop actions, where each method makes one call that shows a tip,
 * starts a purchase or opens a named UI window.
 */
using Framework;
using UnityEngine;

public static class C
{
    public static void MoreMoney()
    {
        UITip.ShowTip(2024);
    }
    public static void BuyMoney()
    {
        App.SDK.Buy( 0 );
    }
    public static void ImportMoney()
    {
        App.UI.Show("UIDialogMoney");
    }
    public static void ShowShopCure()
    {
        App.UI.Show("UIShop", "2");
    }
    /// <summary>
    /// The item id is passed on unchanged as the buy dialog's argument.
    /// </summary>
    public static void BuyThings(string tid)
    {
        App.UI.Show("UIDialogBuy", tid);
    }
}
