// Stand-in for the Localytics Unity SDK (namespace LocalyticsUnity): no customer is identified.
namespace LocalyticsUnity
{
    public static class Localytics
    {
        public static string CustomerId { get; set; }
    }
}
