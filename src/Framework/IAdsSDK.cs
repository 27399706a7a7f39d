/*
 * Defines ad platforms, formats, banner positions and the shared ads event name, plus the contract
 * for ad network wrappers: initialize, load a format, check readiness, then show or hide it.
 */
namespace Framework
{
	public enum AdsPlatform
    {
		None,
		IOS,
		Android,
	}

	public enum AdsType
    {
		Banner,
		Inter,
		Video,
	}

	public enum AdsPos
    {
		Top = 2,
		Bottom = 8,
	}

    public static class AdsUtil
    {
        public const string EVENT_ADS = "__ads";
    }

	public interface IAdsSDK
    {
		AdsSDKType SDKType { get; set; }

		void Init(AdsConfig c = null);
		void Load (AdsType type);
		bool Ready (AdsType type);
		void Show(AdsType type, bool show = true);
	}
}
