// Jobs 16 and 17 and the interstitial ad's level gate, called the way the program's other code calls them,
// inside the running App.
using System.Linq;
using Framework;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Record = Framework.Record;

/// <summary>
/// Tests in the "engine" collection run one at a time, since they all share one running App and
/// scene.
/// </summary>
[Collection("engine")]
public class ServiceTests
{
    /// <summary>
    /// Matches only exact text on Text components that FindObjectsOfType returns.
    /// </summary>
    static bool Shown(string text)
    {
        return Object.FindObjectsOfType<Text>().Any(t => t.text == text);
    }

    [Fact]
    public void Language_SwitchesSavesAndUpdatesShownTexts()
    {
        InProcess.Frames(() => App.UI.IsShowing("UIGame"));
        Text place = App.UI.GetWindow("UIGame", false).transform.Find("places/place1").GetComponent<Text>();
        InProcess.Frames(() => place.text == "Village");
        Text log = EventLog.Instance.textCtrl.t;     // set raw: it keeps its text
        InProcess.Frames(() => log.text.Length > 0);
        string shown = log.text;
        // The switch and the saved record are checked only after Engine.Frame, so shown texts are
        // expected to update on the next frame.
        Common.ChangeLanguage(SystemLanguage.ChineseSimplified);
        Engine.Frame();
        Assert.Equal("村庄", place.text);
        Assert.Equal(shown, log.text);
        // A default of -1 makes a missing "lang" record fail instead of passing.
        Assert.Equal(40, Record.Get("lang", -1));
        Common.ChangeLanguage(SystemLanguage.English);
        Engine.Frame();
        Assert.Equal("Village", place.text);
        Assert.Equal(10, Record.Get("lang", -1));
        var power = new GameObject("power").AddComponent<Text>().gameObject.AddComponent<TextCtrl>();
        power.textId = "9062";
        power.SetTextFormat(5);
        Engine.Frame();                              // its Start comes after the format and keeps it
        Assert.Equal("My power 5", power.t.text);
        // Destroyed so the extra text does not stay in the scene shared with the other tests.
        Object.Destroy(power.gameObject);
    }

    [Fact]
    public void Purchases_FailUnpaidAndAReportedOneIsGranted()
    {
        App.SDK.Buy("money");
        // The purchase is only started here; the test goes on once the failure text appears.
        InProcess.Frames(() => Shown("Purchase failed: PaymentDeclined"));
        int before = DataSystem.Money;
        // A reported purchase is expected to add exactly moneyBuy to Money.
        UnityPurchasing.ReportPurchaseForTest("money");
        Assert.Equal(before + App.Data.moneyBuy, DataSystem.Money);
        Assert.False(SDKSystem.NoAds);
        UnityPurchasing.ReportPurchaseForTest("noads");
        Assert.True(SDKSystem.NoAds);
        Assert.Equal(1, Record.Get("noads", 0));
    }

    [Fact]
    public void InterAd_WaitsForTheMinimumLevel()
    {
        DataSystem data = App.Data;
        // A single "ad_test" mode, so the score set below is the only one on record.
        data.modes = new[] { new BaseDataSystem.ModeConfig { name = "ad_test" } };
        data.maxAdsScore = 0;
        data.ShowInterAd();                           // level 0, under the minimum: no ad and no wait
        Assert.False(data.IsInvoking("CanShowInterAd"));
        // The score is set to exactly interAdMinLevel, so reaching the minimum itself is enough to
        // schedule CanShowInterAd.
        BaseDataSystem.SetScore(data.interAdMinLevel, "ad_test");
        data.ShowInterAd();
        Assert.True(data.IsInvoking("CanShowInterAd"));
        // ToArray takes the matches before any click handler runs.
        foreach (Button close in Object.FindObjectsOfType<Button>().Where(b => b.name == "close").ToArray())
            close.onClick.Invoke();                   // the shown ad's close
    }
}
