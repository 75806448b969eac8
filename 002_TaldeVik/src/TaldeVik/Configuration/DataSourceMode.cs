/*
 * Where a build takes its data and events from (BuildConfiguration.DataSourceMode and
 * EventSourceMode); the same values as the older DataEventsManager.DataSourceMode.
 */
namespace TaldeVik.Configuration
{
    public enum DataSourceMode
    {
        inspector,
        localFile,
        webCalls
    }
}
