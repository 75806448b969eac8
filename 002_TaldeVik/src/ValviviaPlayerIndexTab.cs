/*
 * Fetches player index data for the current content and forwards its match section to a
 * ValviviaMatchView. Whenever the environment's current content becomes a non-null value, the game
 * data repository is queried by content id, and each non-null result supplies the download URL.
 * The JSON is downloaded in one coroutine and deserialized in another, and the view receives the
 * match only if every step produced a value.
 */
using System;
using System.Collections;
using SolveTor;
using TaldeVik;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.ValviviaPlayerIndex;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

public class ValviviaPlayerIndexTab : TabBase
{
    [TooltipAttribute("The associated view that match data will be sent to")]
    [SerializeField]
    private ValviviaMatchView _view;

    private float _refreshRate = 60.0f;

    private string dataAddress = "game|tableMenuParams";
    private string valviviaPlayerIndexURL = string.Empty;


    private ValviviaData _valviviaData = new ValviviaData();

    [Inject] private EnvironmentProvider environmentProvider;
    [Inject] private IGameDataRepository gameDataRepository;
    private IDisposable gameDataSubscription;

    private void Start()
    {
        // The subscription is kept so that OnDestroy can dispose it.
        gameDataSubscription = environmentProvider.CurrentContent
            .Where(content => content != null)
            .SelectMany(content => gameDataRepository.Find(new GameDataIdSpec(content.id)))
            .Where(gameData => gameData != null)
            .Subscribe(HandleDatabaseLoaded);

        // Falls back to the first ValviviaMatchView found in the scene when none is assigned in
        // the inspector.
        if (_view == null)
        {
            _view = FindObjectOfType<ValviviaMatchView>();
        }
    }

    private void HandleDatabaseLoaded(BaseGameData database)
    {
        // The cast assumes the loaded game data is soccer data, and each load starts a fresh
        // download.
        SoccerGameData soccerDatabase = (SoccerGameData) database;
        valviviaPlayerIndexURL = soccerDatabase.audiPlayerIndexURL;

        StartPersistentCoroutine(DownloadAndParseData());
    }


    private IEnumerator DownloadAndParseData()
    {
        string data = string.Empty;

        // An empty URL skips the request and leaves data empty, so no deserialization starts.
        if (!string.IsNullOrEmpty(valviviaPlayerIndexURL))
        {
            UnityWebRequest www = UnityWebRequest.Get(valviviaPlayerIndexURL);

            yield return www.Send();
            while (!www.isDone)
                yield return null;

            data = www.downloadHandler.text;
            Debug.Log(www.url);
            www.Dispose();
        }


        if (!string.IsNullOrEmpty(data))
        {
            StartPersistentCoroutine(DeserializeAndSendToView(data));
        }
    }

    /// <summary>
    /// Waits the given number of seconds of scaled game time, then calls Refresh and starts another
    /// wait of the same length.
    /// </summary>
    private IEnumerator StartRefreshTimer(float seconds)
    {
        float targetTime = Time.time + seconds;

        while (Time.time < targetTime)
        {
            yield return null;
        }

        Refresh();

        StartPersistentCoroutine(StartRefreshTimer(seconds));
    }

    private void Refresh()
    {
        DownloadAndParseData();
    }


    private IEnumerator DownloadAndParseData(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        StartPersistentCoroutine(DeserializeAndSendToView(www.text));
    }

    private IEnumerator DeserializeAndSendToView(string json_string)
    {
        // Parsing the Json into a C# object
        var job = new DeserializeJob<ValviviaData>(json_string);
        IEnumerator waitFor = job.WaitFor();
        // Steps the job's wait enumerator by hand, yielding one frame per step until it finishes.
        while (waitFor.MoveNext())
            yield return null;
        _valviviaData = job.output;
        if (_valviviaData != null && _valviviaData.match != null && _view != null)
            _view.Receive(_valviviaData.match);
    }

    private void OnDestroy()
    {
        // Disposing stops further repository lookups, and StopAllCoroutines ends the coroutines
        // running on this component.
        gameDataSubscription?.Dispose();
        StopAllCoroutines();
    }
}
