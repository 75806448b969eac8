/*
 * One analytics backend (Amazon, Facebook, Mixpanel) that AnalyticsManager sends events to.
 */
namespace TaldeVik.Analytics
{
	public interface IAnalyticsService
	{
		bool IsInitialized { get; }
		void SendEvent(AnalyticsEvent analyticsEvent);
	}
}
