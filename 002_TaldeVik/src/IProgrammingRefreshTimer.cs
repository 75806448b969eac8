/*
 * Ticks when the TV programming should be asked for again, given the refresh time the last
 * answer named (ZENTATIAProgrammingTimer, ImmediateTimer).
 */
using System;
using UniRx;

public interface IProgrammingRefreshTimer
{
    IObservable<Unit> SetRefreshHint(DateTime refreshHint);
}
