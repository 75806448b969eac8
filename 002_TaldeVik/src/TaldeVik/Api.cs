/*
 * Fetches game, point-of-view, main menu and replay data over HTTP as UniRx observables and turns
 * the JSON into model objects. GetGame and GetPovs both use GetRequestHeaders, whose pairs become
 * the request query string. The main menu and replay calls send real HTTP headers instead. GetPovs
 * stores its url in LastPovUrl so GetLatestPovs can repeat the last request; calling GetLatestPovs
 * first yields an empty array. Several calls parse JSON off the main thread and switch back with
 * ObserveOnMainThread before subscribers see results.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using TaldeVik;
using TaldeVik.Configuration;
using TaldeVik.Security;
using TaldeVik.Utils;
using SolveTor;
using LorraRex;
using Newtonsoft.Json;
using Redux;
using UniRx;
using UnityEngine;

namespace TaldeVik
{
    public static class Api
    {
        /// <summary>
        /// Written by each GetPovs call and read by GetLatestPovs; it stays null until GetPovs has
        /// been called once.
        /// </summary>
        private static string LastPovUrl;

        public static IObservable<Game> GetGame(string url)
        {
            // Setting Query replaces any query string already in url with the client, device and
            // localization pairs, so query parameters passed in url are dropped.
            Dictionary<string, string> requestHeaders = GetRequestHeaders();

            var uriBuilder = new UriBuilder(url);
            uriBuilder.Query = UriUtils.GetQueryFromDictionary(requestHeaders);

            Debug.Log("[GetGame] " +  uriBuilder.Uri.AbsoluteUri);
            Bugsnag.LeaveBreadcrumb("Getting Game: " + uriBuilder.Uri.AbsoluteUri);
            // A failed request is logged and reported, and the error still reaches subscribers,
            // because DoOnError does not swallow it.
            return ObservableWWW.Get(uriBuilder.Uri.AbsoluteUri).DoOnError(ex =>
            {
                Debug.LogError("[GetGame]\n" + ex.Message);
                Bugsnag.Notify(new Exception("Failed Loading the game."));
            }).Select(json =>
            {
                // The response wraps the payload: "game" holds the data object, and "sport_name"
                // is a quoted string whose quotes are trimmed before matching.
                var gameJSON = new JSONObject(json);
                string dataString = gameJSON["game"].ToString();
                string sportName = gameJSON["sport_name"].ToString().Trim('\"');
                bool isAuthNeeded = false;
                
                if (gameJSON.HasField("requires_auth"))
                {
                    // requires_auth may arrive as a JSON bool or as a quoted string. Trimming
                    // quotes lets Boolean.Parse accept both, while any other value throws and ends
                    // the stream with an error.
                    isAuthNeeded = Boolean.Parse(gameJSON["requires_auth"].ToString().Trim('\"'));
                }

                // Auth is required if either the server or the build asks for it. For example,
                // requires_auth false with ForceAuth true still gives true.
                var game = new Game {requires_auth = isAuthNeeded || ConfigurationManager.BuildConfiguration.ForceAuth};
                // Unknown JSON members and nulls are ignored, so a payload with extra fields still
                // deserializes and absent values keep the class defaults.
                var settings = new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore};

                // The sport name picks the concrete data class. e-sports and nhl-hockey use the
                // base class, and any other name leaves game.game null.
                switch (sportName)
                {
                    case "soccer":
                        game.game = JsonConvert.DeserializeObject<SoccerGameData>(dataString, settings);
                        break;

                    case "tennis":
                        game.game = JsonConvert.DeserializeObject<TennisGameData>(dataString, settings);
                        break;

                    case "ncaa-football":
                        game.game = JsonConvert.DeserializeObject<FootballGameData>(dataString, settings);
                        break;

                    case "e-sports": 
                        game.game = JsonConvert.DeserializeObject<BaseGameData>(dataString, settings);
                        break;
                    case "nhl-hockey":
                        game.game = JsonConvert.DeserializeObject<BaseGameData>(dataString, settings);
                        break;
                }

                return game;
            });
        }

        public static IObservable<Game> GetGame(MainMenuGame mainMenuGame)
        {
            return GetGame(mainMenuGame.url);
        }
        
        public static IObservable<GamePOV[]> GetLatestPovs()
        {
            // Without an earlier GetPovs call there is no url, so an empty array is emitted
            // instead of making a request.
            if (LastPovUrl == null)
            {
                return Observable.Return(Array.Empty<GamePOV>());
            }

            return GetPovs(LastPovUrl);
        }
        
        

        public static IObservable<GamePOV[]> GetPovs(string url)
        {
            // This check runs when GetPovs is called, not on subscription, so an empty url throws
            // straight to the caller.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException();
            }

            // The url is stored before the request runs, so even a failed request becomes the url
            // that GetLatestPovs repeats.
            LastPovUrl = url;

            Dictionary<string, string> requestHeaders = GetRequestHeaders();

            var uriBuilder = new UriBuilder(url);
            uriBuilder.Query = UriUtils.GetQueryFromDictionary(requestHeaders);

            // The media capability query is appended after the header pairs. The JSON is parsed on
            // a background thread via Observable.Start, and only the elements array is handed on,
            // on the main thread.
            return ObservableWWW
                .Get(MediaCapabilityUtils.AddMediaCapabilityQuery(uriBuilder.Uri.AbsoluteUri)).SelectMany(json =>
                {
                    return Observable.Start(() => JsonUtility.FromJson<PovResponse>(json));
                })
                .ObserveOnMainThread()
                .Select((response) => response.povs.elements);
        }

        /// <summary>
        /// Builds the pairs used as query parameters: the build's client id, the device id and the
        /// localization pairs.
        /// </summary>
        private static Dictionary<string, string> GetRequestHeaders()
        {
            var headers = new Dictionary<string, string>()
            {
                { "client_id", ConfigurationManager.BuildConfiguration.ClientId },
            };

            headers.Add("device_id", ApplicationState.DeviceID);
            headers.AddAllKVPFrom(LocUtils.GetLocalizationHeaders());


            return headers;
        }

        #region main menu

        /// <summary>
        /// Requests the main menu list, sending the current menu version as a TaldeVik-Version
        /// header.
        /// </summary>
        public static IObservable<MainMenuGame[]> GetMainMenuGames(ApplicationSettings settings, Store store)
        {
            var headers = new Dictionary<string, string>()
            {
                { "TaldeVik-Version", MainMenuGames.CurrentVersion.ToString() }
            };

            // After parsing off the main thread, the server's minimum version is dispatched to the
            // store before the menu elements are passed on, so the store is updated before
            // subscribers see the games.
            return ObservableWWW
                .Get(settings.mainMenuURL, headers)
                .SelectMany(json =>
                {
                    return Observable.Start(() => JsonUtility.FromJson<MainMenuResponse>(json));
                })
                .ObserveOnMainThread()
                .Do(response => { store.Dispatch(new ApplicationActions.SetMinVersion() {Version = response.mainMenuGames.minVersion}); })
                .Select((response) => { return response.mainMenuGames.elements; });
        }

        #endregion

        /// <summary>
        /// Adds device and client ids to the replay url. The session token header is sent only when
        /// a service is given and currently authorized; a null service just means no token.
        /// </summary>
        public static IObservable<ReplayDatabase> GetReplays(string replaysURL, IFoxAuthorizationService foxAuth)
        {
            var url = WebUtils.GetURLWithDeviceAndClientIDs(replaysURL);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (foxAuth != null && foxAuth.IsAuthorized.Value)
                headers.Add("media-service-session-token", foxAuth.AuthorizationToken.Value);

            // The response text is moved to the thread pool for ReplayDatabase.FromJson, and the
            // parsed result comes back on the main thread.
            var slowDownSoLiveFeedAvailable = ObservableWWW.GetWWW(url, headers).Select(x => x.text).ObserveOn(Scheduler.ThreadPool);
            return slowDownSoLiveFeedAvailable.Select(ReplayDatabase.FromJson).ObserveOnMainThread();
        }
    }
}
