/*
 * Refresh timer that fires shortly before a refresh hint and then repeats. Each SetRefreshHint
 * replaces the previous timer and returns the same shared subject, whose ticks are timed on the
 * thread pool and delivered on the main thread.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class ZENTATIAProgrammingTimer : IProgrammingRefreshTimer, IDisposable
{
    public class Settings
    {
        public TimeSpan EarlyFactor;
        public int DitheringMaxValue;
        public TimeSpan TickInterval;
    }

    [Inject]
    Settings settings;

    /// <summary>
    /// Random.Range with ints excludes its maximum, so the dither is 0 to DitheringMaxValue-1 whole
    /// seconds; it is drawn once per SetRefreshHint, which fixes the period for that timer.
    /// </summary>
    private TimeSpan TickWithDither => settings.TickInterval.Add(TimeSpan.FromSeconds(UnityEngine.Random.Range(0, settings.DitheringMaxValue)));
    private IDisposable internalTimer;
    private readonly Subject<Unit> timer = new Subject<Unit>();

    public IObservable<Unit> SetRefreshHint(DateTime refreshHint)
    {
        Debug.Log("[ZENTATIAProgrammingTimer] Received refreshHint: " + refreshHint);
        // Example: a hint 5 minutes from now with an EarlyFactor of 1 minute gives a first tick in
        // 4 minutes; a past hint is clamped to an immediate tick.
        var dueTime = refreshHint.Subtract(DateTime.Now).Subtract(settings.EarlyFactor);

        if(dueTime < TimeSpan.Zero)
        {
            dueTime = TimeSpan.Zero;
        }
            
        internalTimer?.Dispose();
        internalTimer = Observable.Timer(dueTime, TickWithDither, Scheduler.ThreadPool)
            .ObserveOnMainThread()
            .DoOnCancel(()=> Debug.Log("[ZENTATIAProgrammingTimer] Internal timer cancelled"))
            .Do(l => Debug.Log("[ZENTATIAProgrammingTimer] Tick: " + l))
            .Do(_ => timer.OnNext(Unit.Default))
            .Subscribe();

        Debug.Log(string.Format("[ZENTATIAProgrammingTimer] Timer will tick at {0}", DateTime.Now.Add(dueTime)));
        return timer;
    }

    public void Dispose()
    {
        internalTimer?.Dispose();
    }
}
