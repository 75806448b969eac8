/*
 * Downloads the stats document at a version's URL with one HTTP GET and parses the response text
 * into a StatsList with Unity's JsonUtility.
 */
using TaldeVik.Stats;
using System;
using UnityEngine;
using UniRx;
using UniRx.Operators;
using UnityEngine.Networking;

namespace TaldeVik.States
{
    public static class StatsHelpers
    {
        public static IObservable<StatsList> GetStats(StatsVersion statsVersion)
        {
            return ObservableWWW.Get(statsVersion.url)
                .Select(JsonUtility.FromJson<StatsList>);  
        }
    }
}
