/*
 * Top-level competition response; schedule holds one entry per date, each with its units URL.
 */
namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabData
    {
        public string url;
        public string name;
        public ProgramTabDateData[] schedule;
        public string finished_events_url;
        public string medal_summary_url;
    }
}
