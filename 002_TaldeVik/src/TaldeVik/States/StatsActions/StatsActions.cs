/*
 * Redux actions for StatsState: replace the stats list, record the applied version, and start or
 * stop polling a version URL.
 */
using Redux;
using System.Collections.Generic;
using TaldeVik.Stats;
using UnityEngine;

namespace TaldeVik.States.StatsActions
{
    public class RefreshStats : Action
    {
        public List<Stats.Stats> StatsList;
        public RefreshStats(List<Stats.Stats> statsList)
        {
            StatsList = statsList;
        }
    }
    public class SetCurrentVersion : Action
    {
        public string Version;
        public SetCurrentVersion(string version)
        {
            Version = version;
        }
    }
    public class StopPolling : Action { }
    public class StartPolling : Action
    {
        public string URL;
        public float RefreshRate;

        /// <summary>
        /// RefreshRate is the polling period in seconds that the fetch epic passes to its timer; it
        /// defaults to one second.
        /// </summary>
        public StartPolling(string url, float refreshRate = 1f) 
        {
            URL = url;
            RefreshRate = refreshRate;
        }
    }
}
