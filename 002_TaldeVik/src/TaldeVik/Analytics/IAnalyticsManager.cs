/*
 * Where trackers send their analytics events; AnalyticsManager fans them out to the services.
 */
namespace TaldeVik.Analytics
{
	public interface IAnalyticsManager
	{
		void LogEvent(AnalyticsEvent analyticsEvent);
	}
}
