/*
 * The TV programming (channels airing now, as contents): Programming holds the last list
 * received, GetLatestProgramming asks the source for a new one (ZENTATIAContentSource).
 */
using System;
using System.Collections.Generic;
using TaldeVik.Data;
using UniRx;

public interface ITvContentSource
{
    IReadOnlyReactiveProperty<IEnumerable<Content>> Programming { get; }
    IObservable<IEnumerable<Content>> GetLatestProgramming();
}
