/*
 * Loads the application settings from the server. FetchSettingsEpic reacts to FetchSettings only
 * while not loading. It emits loading true, then the settings update, then loading false, and
 * Concat keeps these in that order. FetchSettingsUtil builds the URL from the build configuration,
 * fetches ApplicationData with localization headers, and keeps retrying web errors until one
 * response arrives.
 */
using System;
using TaldeVik.ApplicationActions;
using TaldeVik.Configuration;
using TaldeVik.Utils;
using SolveTor;
using LorraRex;
using Redux;
using UniRx;
using UnityEngine;

namespace TaldeVik
{
    public static class ApplicationStateEpics
    {
        /// <summary>
        /// The shape of the response body. Only settings is passed on.
        /// </summary>
        public class ApplicationData
        {
            public string name;
            public ApplicationSettings settings;
        }

        private static IObservable<ApplicationSettings> FetchSettingsUtil()
        {
            var requestUrl =
                string.Format("{0}/api/v2/applications/{1}", ConfigurationManager.BuildConfiguration.ServerUrl,
                              ConfigurationManager.BuildConfiguration.ClientId);
            // Each WWWErrorException is logged and retried after one second, with no retry limit.
            // Other exception types are not handled here. First completes after the first
            // successful value.
            return FetchUtils<ApplicationData>.Fetch(requestUrl, LocUtils.GetLocalizationHeaders())
                                              .OnErrorRetry<ApplicationData, UniRx.WWWErrorException>(
                                                  ex =>
                                                  {
                                                      Debug.LogError(
                                                          "Failed to get the application settings, trying again...");
                                                  }, TimeSpan.FromSeconds(1))
                                              .Select(data => data.settings)
                                              .First();
        }

        public static IObservable<IAction> FetchSettingsEpic(IObservable<IAction> actions, Store store,
                                                             ApplicationState state)
        {
            // Built once when the epic is set up and reused for every accepted FetchSettings.
            // Concat subscribes to each in turn, so "loading false" waits until the settings
            // action has been emitted.
            var actionList = new IObservable<IAction>[]
                             {
                                 Observable.Return(new UpdateLoadingState {Loading = true}),
                                 FetchSettingsUtil()
                                     .Select(data => new UpdateApplicationSettings {Settings = data}),
                                 Observable.Return(new UpdateLoadingState {Loading = false})
                             };

            return actions
                   .Where(action => action is FetchSettings && state.IsLoading.Value == false)
                   .SelectMany(action => Observable.Concat(actionList));
        }
       
    }
}
