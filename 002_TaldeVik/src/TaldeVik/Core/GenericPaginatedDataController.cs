/*
 * Fetches JSON pages and pushes each parsed page to AsObservable subscribers, remembering its
 * NextURL so LoadNextPage can follow it. Requests are tied to one CompositeDisposable that Dispose
 * ends.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Core
{
    /// <summary>
    /// Generic for any object that has the fields: Next, Previous, Results
    /// </summary>
    public class GenericPaginatedDataController<T> : IPaginatedDataController<T>, IDisposable where T : IPaginatedData                                        
    {
        private CompositeDisposable disposable = new CompositeDisposable();
        private string nextURL;
        
        // Stream of data
        private Action<T> newElement;
        
        public void LoadPage(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // Parsing runs on the thread pool, then moves back to the main thread before
                // nextURL is stored and subscribers are called.
                ObservableWWW.Get(url).ObserveOn(Scheduler.ThreadPool)
                    .Select(JsonUtility.FromJson<T>)
                    .ObserveOnMainThread()
                    .Do(page => { nextURL = page.NextURL; })
                    .Subscribe(page => { newElement?.Invoke(page); })
                    .AddTo(disposable);
            }
        }

        public void LoadNextPage()
        {
            // Before the first page arrives, or when a page has no next URL, nothing happens.
            if (!string.IsNullOrEmpty(nextURL))
            {
                LoadPage(nextURL);
            }
        }

        public IObservable<T> AsObservable()
        {
            // Subscribers attach to newElement, so pages arriving before a subscription are not
            // replayed.
            return Observable.FromEvent<T>(handler => newElement += handler, handler => newElement -= handler);
        }

        public void Dispose()
        {
            newElement = null;
            disposable.Dispose();
        }
        
        public class Factory : Factory<GenericPaginatedDataController<T>>
        {
        }
    }
}
