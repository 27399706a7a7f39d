/*
 * Lists the reasons a click on a Chartboost ad can fail.
 */
using USingleton;

namespace ChartboostSDK
{
	public enum CBClickError {
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	}
}
