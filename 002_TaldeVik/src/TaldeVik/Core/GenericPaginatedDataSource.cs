using System;
using UniRx;
using UnityEngine;

namespace TaldeVik.Core
{
    /// <summary>
    /// Generic for any object that impliments PaginatedResult and has a previous, next, results fields.
    /// Not thred safe.
    /// </summary>
    public class GenericPaginatedDataSource<T> : IPaginatedDataSource<T> where T : IPaginatedData
    {
        private ReactiveProperty<string> pollingURL = new ReactiveProperty<string>(string.Empty);
        private IObservable<T> observable;
        private string nextURL;

        public IObservable<T> LoadPage(string urlNew)
        {
            if (!string.IsNullOrEmpty(urlNew))
            {
                if (observable == null)                 // Create stream
                {
                    nextURL = null;                     // at least initilize it to something
                    observable = pollingURL
                        .SkipWhile(string.IsNullOrEmpty)
                        .SelectMany(url => ObservableWWW.Get(url))
                        .First()
                        .ObserveOn(Scheduler.ThreadPool)
                        .Select(JsonUtility.FromJson<T>)
                        .ObserveOnMainThread()
                        .Do(page => { nextURL = page.NextURL; });
                }

                if (pollingURL.Value != urlNew)         // trigger data load
                {
                    pollingURL.Value = urlNew;
                }
            }

            return observable;
        }

        public IObservable<T> LoadNextPage()
        {
            if (!string.IsNullOrEmpty(nextURL) && pollingURL.Value != nextURL)
            {
                pollingURL.Value = nextURL;
                return observable;
            }

            return Observable.Return<T>(default(T));    // Emit a single default value when there is no next page
        }
    }
}
