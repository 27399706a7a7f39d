/*
 * Identifies which of the three ad networks an SDK wrapper targets.
 */
namespace Framework
{
	public enum AdsSDKType
    {
		Admob,
		Chartboost,
		UnityAds,
	}
}
