/*
 * Fetches TV programming and keeps it refreshed on a schedule. Each fetch stores the list in
 * Programming and pushes its refresh hint into a subject. The pipeline started in the constructor
 * turns each new hint into a timer and fetches again on every tick, and each fetch yields the next
 * hint. ProgrammingRequest performs the fetch by reading the settings URL, requesting data and
 * replays, and adapting both into a ProgrammingInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TaldeVik.Configuration;
using SolveTor;
using UniRx;
using UnityEngine;
using TaldeVik.Data;
using TaldeVik.Security;
using Zenject;
using TaldeVik.Data.Repositories;
using TaldeVik;
using TaldeVik.Data.Adapters;
using Data.Repositories;

public class ZENTATIAContentSource : ITvContentSource, IDisposable
{
    public ZENTATIAContentSource(IProgrammingInfoRequest programmingRequest,
        IProgrammingRefreshTimer refreshTimer)
    {
        this.programmingRequest = programmingRequest;
        this.refreshTimer = refreshTimer;

        // Subscribe to the refresh time produced by IProgrammingInfoRequest and
        // send valid times to the injected refreshTimer. Timer generates ticks and
        // this class acts upon those particular ticks (like sending a new request)
        BeginRefreshTimeProcess();
    }

    public IReadOnlyReactiveProperty<IEnumerable<Content>> Programming { get { return programming; } }
    /// <summary>
    /// Starts as null until the first fetch completes, so subscribers first see null.
    /// </summary>
    readonly ReactiveProperty<IEnumerable<Content>> programming = new ReactiveProperty<IEnumerable<Content>>();

    public IObservable<IEnumerable<Content>> GetLatestProgramming()
    {

        // Nothing runs until the returned observable is subscribed; the builder assignment, hint
        // push and Programming update happen for each emitted result.
        return programmingRequest.Execute()
        .Do(programmingInfo =>
        {
            foreach (var content in programmingInfo.programming)
            {
                content.ModelBuilder = zentatiaContentBuilder;
            }
        })
            .Select(programmingInfo =>
            {
                refreshTime.OnNext(programmingInfo.refreshHint);
                programming.Value = programmingInfo.programming;
                return programmingInfo.programming;
            });
    }

    private void BeginRefreshTimeProcess()
    {
        refreshProcess?.Dispose();

        // Repeated equal hints are dropped, Switch keeps only the ticks of the newest timer, and
        // each tick fetches again, with CatchIgnore swallowing a failed fetch so the loop keeps
        // running. With ImmediateTimer a new hint triggers an immediate refetch, and the loop
        // stops once a fetch returns the same hint.
        refreshProcess = refreshTime.DistinctUntilChanged()
            .Select(refreshHint => refreshTimer.SetRefreshHint(refreshHint))
            .Switch()
            .SelectMany(_ => GetLatestProgramming().CatchIgnore((Exception ex) => { }))
            .Subscribe();
    }

    private void StopRefreshTimeProcess()
    {
        refreshProcess?.Dispose();
        refreshProcess = null;
    }

    public void Dispose()
    {
        StopRefreshTimeProcess();
    }

    private readonly IProgrammingInfoRequest programmingRequest;
    private readonly IProgrammingRefreshTimer refreshTimer;
    private readonly Subject<DateTime> refreshTime = new Subject<DateTime>();

    /// <summary>
    /// Field-injected, so it is set only after construction; the constructor's pipeline does not
    /// use it until a fetch result arrives.
    /// </summary>
    [Inject]
    private ZENTATIAGameModelBuilder zentatiaContentBuilder;

    // This is the subscription provided by subscribing to the refresh time
    private IDisposable refreshProcess;
}

/// <summary>
/// Contains programming and relative refresh info that is given by a remote call
/// </summary>
public class ProgrammingInfo
{
    public DateTime refreshHint;
    public IEnumerable<Content> programming;
}

public class ProgrammingRequest : IProgrammingInfoRequest
{
    public IObservable<ProgrammingInfo> Execute()
    {
        return this.applicationState.Settings
            .Where(settings => settings != null)
            .SelectMany(settings =>
            {
                // Setting Query replaces any query already in the theater URL with the device and
                // client ids.
                var builder = new UriBuilder(new Uri(settings.theaterURL));
                builder.Query = string.Format("device_id={0}&client_id={1}", ApplicationState.DeviceID, ConfigurationManager.BuildConfiguration.ClientId);

                // The session token header is sent only when an authorization service is present
                // and reports authorized; otherwise headers stay null.
                Dictionary<string, string> headers = null;
                if (foxAuth != null && foxAuth.IsAuthorized.Value)
                {
                    headers =
                        new Dictionary<string, string>
                        {
                            {"media-service-session-token", foxAuth.AuthorizationToken.Value}
                        };
                }

                return restClient
                    .Get(builder.Uri.AbsoluteUri, headers)
                    .Select(JsonUtility.FromJson<SolveTor.ZENTATIADataClass.ZENTATIAGameDataClass>);
            })
            .SelectMany(data => Api.GetReplays(data.main_menu_game.replaysURL, this.foxAuth), (zentatiaData, replays) => new { zentatiaData, replays })
            .Select(zentatiaDataAndReplays =>
            {
                return new ProgrammingInfo
                {
                    programming = ZENTATIAReplayToContentAdapter.Change(zentatiaDataAndReplays.zentatiaData, zentatiaDataAndReplays.replays),
                    refreshHint = zentatiaDataAndReplays.replays.refreshHint
                };
            });
    }

    [Inject]
    ApplicationState applicationState;

    [Inject]
    IFoxAuthorizationService foxAuth;

    [Inject]
    IRestClient restClient;
}
