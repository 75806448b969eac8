/*
 * Turns a StartPolling action into a repeating check of a version descriptor. When the version
 * differs from the state's current one, it downloads the stats and emits SetCurrentVersion
 * followed by RefreshStats.
 */
using TaldeVik.States.StatsActions;
using Redux;
using System;
using TaldeVik.Stats;
using TaldeVik.Utils;
using UnityEngine;
using UniRx;
using UnityEngine.Networking;

namespace TaldeVik.States
{
    public static class StatsStateEpics
    {
        public static IObservable<IAction> FetchStatsEpic(IObservable<IAction> actions,
            Store store,
            StatsState state)
        {
            // These flags are shared by the whole pipeline built by this call. isPolling drops a
            // new StartPolling while a timer is already running, and Finally clears it once
            // StopPolling ends the timer, so polling can start again. isFetching skips timer ticks
            // while a version request is still pending.
            var isPolling = false;
            var isFetching = false;

            // The timer fires at once and then every RefreshRate seconds. Each tick that gets
            // through fetches the version, retrying on error and taking the first result.
            // SetCurrentVersion is concatenated before RefreshStats, so currentVersion already
            // matches when the new list is published.
            return actions.Where(action => action is StartPolling && !isPolling)
                .Select(action => action as StartPolling)
                .Do(a => isPolling = true)
                .SelectMany(action =>
                    Observable.Timer(TimeSpan.FromSeconds(0),
                            TimeSpan.FromSeconds(action.RefreshRate))
                        .TakeUntil(actions.Where(act => act is StopPolling))
                        .Where(_ => !isFetching)
                        .Finally(() => { isPolling = false; }),
                    (act, a) => act
                )
                .Do(a => isFetching = true)
                .SelectMany(
                    action => Observable.First(FetchUtils<StatsVersion>.Fetch(action.URL).OnErrorRetry()), 
                    (a, statsVersion) => statsVersion)
                .Do(a => isFetching = false)
                .Where(statsVersion => statsVersion.version != state.currentVersion)
                .SelectMany(statsVersion => 
                    StatsHelpers.GetStats(statsVersion)
                        .SelectMany(stats => Observable.Concat<IAction>(
                            Observable.Return(new SetCurrentVersion(statsVersion.version)),
                            Observable.Return(new RefreshStats(stats.stats))
                        ))
                    .Catch<IAction, Exception>(e =>
                    {
                        // A failed stats download or parse is logged and replaced by an empty
                        // sequence, so the outer polling stream keeps running. Because
                        // currentVersion is not updated, the next tick with the same version tries
                        // the download again.
                        Debug.LogException(e);
                        return Observable.Empty<IAction>();
                    })
                );
        }
    }
}
