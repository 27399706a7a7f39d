/*
 * Enumerates ad lifecycle events, with Unknown as the default zero value.
 */
namespace Framework
{
	public enum AdsEvent
    {
        Unknown,
		Loaded,
		FailedToLoad,
		Closed,
		Clicked,
		Rewarded,
	}
}
