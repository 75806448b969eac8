/*
 * Holds the live stats list and the last applied stats version as store state, with one epic that
 * polls for updates and reducers that write the results. The reducers change this object in place.
 * StatsList is a ReactiveProperty, so UI items subscribed to it react when a RefreshStats action
 * replaces the list.
 */
using TaldeVik.States.StatsActions;
using TaldeVik.Stats;
using Redux;
using Redux.Middlewares;
using System.Collections.Generic;
using TaldeVik.Utils;
using UnityEngine;
using UniRx;
using UnityEngine.Networking;

namespace TaldeVik.States
{
    public class StatsState :
        EpicState<StatsState>, IEpicState
    {

        public ReactiveProperty<List<TaldeVik.Stats.Stats>> StatsList =
            new ReactiveProperty<List<TaldeVik.Stats.Stats>>();

        /// <summary>
        /// Version of the stats currently applied. The fetch epic skips the download while the
        /// polled version equals this value. It stays null until the first SetCurrentVersion.
        /// </summary>
        public string currentVersion;

        public override void Dispose()
        {
            StatsList.Dispose();//If this is not disposed of, listeners still add up.
            base.Dispose();
        }

        protected override List<Epic<StatsState>> GetEpics()
        {
            var epics = new List<Epic<StatsState>>();
            epics.Add(StatsStateEpics.FetchStatsEpic);
            return epics;
        }

        protected override List<IReducer<StatsState>> GetReducers()
        {
            var reducers = new List<IReducer<StatsState>>();
            reducers.Add(ReducerUtils<StatsState>.GenerateReducer<RefreshStats>(StatsStateReducers.RefreshStatsReducer));
            reducers.Add(ReducerUtils<StatsState>.GenerateReducer<SetCurrentVersion>(StatsStateReducers.SetCurrentVersionReducer));
            // The polling actions change no state here; FetchStatsEpic is what reacts to them.
            reducers.Add(ReducerUtils<StatsState>.GenerateEmptyReducer<StopPolling>());
            reducers.Add(ReducerUtils<StatsState>.GenerateEmptyReducer<StartPolling>());
            return reducers;
        }
    }
}
