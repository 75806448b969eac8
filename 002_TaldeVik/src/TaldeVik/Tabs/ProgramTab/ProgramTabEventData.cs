/*
 * One page of events with links to the neighbouring pages, plus the fields of each event.
 */
using System;
using TaldeVik.Core;
namespace TaldeVik.Tabs.ProgramTab
{
    [Serializable]
    public class ProgramTabEventList : IPaginatedData
    {
        public string count;
        public string next;
        public string previous;
        public ProgramTabEventData[] results;
        /// <summary>
        /// Exposes next for IPaginatedData.
        /// </summary>
        public string NextURL => next;
    }

    [Serializable]
    public class ProgramTabEventData
    {
        /// <summary>
        /// Set from the item's list position by ProgramTabState, not from the JSON.
        /// </summary>
        public int index;
        public string name;
        public string event_url;
        public string event_name;
        public string starts_at;
    }
}
