/*
 * What the spotlight shows: its contents, whether they are loading, the content the user picked
 * and the last error. SpotlightProcessor works an intent out against the current state: a refresh
 * asks the repository for the spotlight (unless it is already loaded and the refresh is not
 * forced) and filters it; a selection records the picked content.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Discovery
{
    public class SpotlightState
    {
        public readonly IList<Content> Contents;
        public readonly bool IsLoading;
        public readonly Content SelectedContent;
        public readonly Exception Error;

        public SpotlightState(IList<Content> contents, bool isLoading, Content selectedContent, Exception error)
        {
            Contents = contents ?? new List<Content>();
            IsLoading = isLoading;
            SelectedContent = selectedContent;
            Error = error;
        }

        public static SpotlightState Initial => new SpotlightState(new List<Content>(), false, null, null);

        public bool IsLoaded => !IsLoading && Error == null && Contents.Count > 0;

        public class SpotlightProcessor
        {
            [Inject]
            private IContentRepository contentRepository;

            [Inject]
            private ISpotliteFilter filter;

            public IObservable<SpotlightState> Process(SpotlightIntents intent, SpotlightState current)
            {
                var refresh = intent as SpotlightIntents.RefreshIntent;
                if (refresh != null)
                {
                    return Refresh(refresh, current);
                }

                var select = intent as SpotlightIntents.SelectContentIntent;
                if (select != null)
                {
                    return Observable.Return(new SpotlightState(current.Contents, current.IsLoading, select.SelectedContent, current.Error));
                }

                return Observable.Return(current);
            }

            private IObservable<SpotlightState> Refresh(SpotlightIntents.RefreshIntent intent, SpotlightState current)
            {
                if (!intent.ForceRefresh && current.IsLoaded)
                {
                    return Observable.Return(current);
                }

                var loading = new SpotlightState(current.Contents, true, current.SelectedContent, null);

                return contentRepository.FindSpotlight()
                    .Select(contents => new SpotlightState(filter.Filter(contents), false, current.SelectedContent, null))
                    .Catch<SpotlightState, Exception>(error =>
                    {
                        Debug.LogError("[Spotlight] " + error.Message);
                        return Observable.Return(new SpotlightState(current.Contents, false, current.SelectedContent, error));
                    })
                    .StartWith(loading);
            }
        }
    }
}
