/*
 * One page of paginated results as parsed from JSON. next is the following page's URL and is
 * exposed as NextURL, and results holds this page's entries. The field names have to match the
 * JSON keys, because serialization maps fields by name.
 */
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    [System.Serializable]
    public class ResultsInfoJson : IPaginatedData
    {
        public string next;

        public ResultsInfoTab[] results;

        public string NextURL => next;
    }
    [System.Serializable]
    public class ResultsInfoTab
    {
        public string event_name;
        public string rank;
        public string organization_name;
        public string organization_flag_url;
        public string category;
        public string value;
        public Atheletes[] athletes;
    }

    [System.Serializable]
    public class Atheletes
    {
        public string name;
    }
}
