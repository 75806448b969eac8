/*
 * Refresh timer whose observable emits one Unit at once and ignores the hint.
 */
using System;
using UniRx;

public class ImmediateTimer : IProgrammingRefreshTimer
{
    public IObservable<Unit> SetRefreshHint(DateTime refreshHint)
    {
        return Observable.ReturnUnit();
    }
}
