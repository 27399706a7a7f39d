/*
 * Adapts the Admob plugin to IAdsSDK. Init takes the plugin's single instance and subscribes
 * onAdmobEvent, so Init must run before Load, Ready or Show, which would otherwise call through a
 * null field. Each of those three turns the AdsType into the plugin's ad type name through AdType.
 * Plugin events arrive as strings and are mapped back to AdsType and AdsEvent before being passed
 * on through Common.EmitEvent.
 */
using admob;

namespace Framework
{
    /// <summary>
    /// Ads through Admob; its events come back through IAdmobListener.onAdmobEvent.
    /// </summary>
    public class AdsAdmob : IAdsSDK, IAdmobListener
    {
        public AdsSDKType SDKType { get; set; }

        private Admob ad;

        public void Init(AdsConfig c = null)
        {
            SDKType = AdsSDKType.Admob;
            ad = Admob.Instance();
            ad.adEventHandler += onAdmobEvent;
        }

        public void Load(AdsType type)
        {
            ad.loadAd(AdType(type));
        }

        public bool Ready(AdsType type)
        {
            return ad.isAdReady(AdType(type));
        }

        public void Show(AdsType type, bool show = true)
        {
            if (show)
                ad.showAd(AdType(type));
            else
                ad.hideAd(AdType(type));
        }

        public void onAdmobEvent(string adtype, string eventName, string paramString)
        {
            // Any ad type name other than Banner or Interstitial counts as Video. An event name
            // outside the switch below is emitted as AdsEvent.Unknown.
            AdsType t = adtype == Admob.Banner ? AdsType.Banner : (adtype == Admob.Interstitial ? AdsType.Inter : AdsType.Video);
            AdsEvent e = AdsEvent.Unknown;
            switch (eventName)
            {
                case "onAdLoaded": e = AdsEvent.Loaded; break;
                case "onAdFailedToLoad": e = AdsEvent.FailedToLoad; break;
                case "onAdClosed": e = AdsEvent.Closed; break;
                case "onAdClicked": e = AdsEvent.Clicked; break;
                case "onRewarded": e = AdsEvent.Rewarded; break;
            }
            Common.EmitEvent(AdsUtil.EVENT_ADS, t, e, SDKType, paramString);
        }

        static string AdType(AdsType type)
        {
            // Banner maps to Banner and Inter to Interstitial; every other AdsType falls to
            // RewardedVideo.
            return type == AdsType.Banner ? Admob.Banner : (type == AdsType.Inter ? Admob.Interstitial : Admob.RewardedVideo);
        }
    }
}
