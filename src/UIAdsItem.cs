/*
 * Shows one ad slot whose remaining-use count is persisted per ad type through App.Data and shown
 * in textNum. Each update polls the SDK for ad readiness, which enables or disables the button.
 * Tapping "use" asks SDKSystem to show the ad. The reward then arrives as an event: an
 * "ads_clicked" event for an interstitial slot, or an "ads_rewarded" event for a video slot.
 * Either one spends one use and grants a random entry from items to the active game's player.
 */
using Framework;
using Framework.AlsaTia;
using Framework.AlsaTia.Small;
using UnityEngine.UI;

public class UIAdsItem : ListCtrlItem
{
    /// <summary>
    /// Chooses which SDK events this slot reacts to and the key its remaining count is stored
    /// under.
    /// </summary>
    public AdsType adsType;
    public TextCtrl textNum;
    public Button btn;
    public TextCtrl textName;
    /// <summary>
    /// Each entry is a thing id with an optional "-count" suffix, for example "1001-3"; the count
    /// defaults to 1 when there is no suffix.
    /// </summary>
    public string[] items;

    private int curTimes;
    private bool ready = true;

    private bool Ready
    {
        get { return ready; }
        // Returns early when the value is unchanged, so the button state is only touched on a
        // readiness change. Becoming ready re-enables the button only while uses remain, but
        // losing readiness always disables it.
        set
        {
            if (ready == value)
            {
                return;
            }
            ready = value;
            if (ready)
            {
                if (curTimes > 0)
                {
                    btn.interactable = true;
                }
            }
            else
            {
                btn.interactable = false;
            }
        }
    }

    private int CurTimes
    {
        get { return curTimes; }
        // Every assignment writes the count back to App.Data and refreshes the label, so
        // decrements survive beyond this item.
        set
        {
            curTimes = value;
            App.Data.SetAdsTimes(adsType, value);
            textNum.SetTextFormat(curTimes);
        }
    }

    public override void OnInit()
    {
        CurTimes = App.Data.GetAdsTimes(adsType);
        // Sets the button directly here, because the Ready setter only reacts to changes and ready
        // starts true.
        btn.interactable = curTimes > 0;
    }

    public override void OnSelect(string name)
    {
        if (name == "use")
        {
            SDKSystem.ShowAd(adsType, true);
        }
    }

    protected override void Init()
    {
        Common.OnEvent("ads_clicked", OnAdsClicked);
        Common.OnEvent("ads_rewarded", OnAdsRewarded);
        Common.OnEvent("game_start", OnGameStart);
    }

    protected override void Remove()
    {
        Common.OffEvent("ads_clicked", OnAdsClicked);
        Common.OffEvent("ads_rewarded", OnAdsRewarded);
        Common.OffEvent("game_start", OnGameStart);
    }

    protected override void UpdateLogic()
    {
        Ready = SDKSystem.IsAdsReady(adsType);
    }

    private void Reward()
    {
        // Splitting "1001-3" gives parts ["1001","3"], so AddThing receives id "1001" and count 3.
        // Splitting "1001" gives a single part and count 1.
        int index = Common.RandomValue(items.Length, 0);
        string[] parts = items[index].Split('-');
        GameSmall game = (GameSmall)GameBase.active;
        Role player = game.player;
        int count = parts.Length > 1 ? parts[1].AsInt() : 1;
        Thing thing = player.AddThing(parts[0], count);
        string message = G.F(2047, thing.Data.Name(), count);
        EventLog.Good(message, textName.t.text, string.Empty, null, null, null);
    }

    private void OnGameStart(object[] p)
    {
        // Reloads the stored count when a game starts, so the label matches the persisted value.
        CurTimes = App.Data.GetAdsTimes(adsType);
    }

    private void OnAdsClicked(object[] p)
    {
        if (curTimes <= 0)
        {
            return;
        }
        AdsType clickedType = (AdsType)p[0];
        // Only interstitial slots are rewarded on click, and only for a click on their own ad
        // type.
        if (clickedType == adsType && clickedType == AdsType.Inter)
        {
            CurTimes = curTimes - 1;
            Reward();
        }
    }

    private void OnAdsRewarded(object[] p)
    {
        if (curTimes <= 0)
        {
            return;
        }
        // The event payload is not read here; any rewarded event is honoured by a video slot that
        // still has uses.
        if (adsType == AdsType.Video)
        {
            CurTimes = curTimes - 1;
            Reward();
        }
    }
}
