/*
 * Drives the program event list. A new non-null URL clears the list and sets the loading flag.
 * When the visible scroll range comes near the end of the loaded events, the next page is
 * requested, its results are appended to the shared event list and the date list is rebuilt from
 * it. Each new event list value rebuilds the scroll view and clears the loading flag.
 * isWaitingForRefresh allows only one page request at a time.
 */
using UniRx;
using UnityEngine;
using Zenject;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabEventScrollList : MonoBehaviour
    {
        [Inject] private ProgramTabState programTabState;
        [Inject] private ProgramTabEventScrollListBuilder.Factory programTabEventScrollListBuilder;
        [Inject] private UI.RefreshScrollListSignal refreshScrollListSignal;
        [Inject] private UI.ClearScrollListSignal clearScrollListSignal;
        [Inject] private Core.IPaginatedDataSource<ProgramTabEventList> programtabeventjson;
        [Inject] private UI.ScrollRangeUpdatedSignal scrollRangeUpdatedSignal;

        /// <summary>
        /// With 40 events loaded, any range whose max is 30 or more triggers the next page.
        /// </summary>
        const int LoadNextPageElementBuffer = 10;

        CompositeDisposable currentScrollDisposable = new CompositeDisposable();
        /// <summary>
        /// True while a page request is in flight. It is cleared on a URL change, on failure and on
        /// success.
        /// </summary>
        bool isWaitingForRefresh;

        void Start()
        {
            programTabState.Url
                .TakeUntilDestroy(this)
                .TakeUntilDestroy(this)
                .Where(url => url != null)
                .Subscribe(_ => 
                {
                    // The flag is reset so the list for the new URL can page at once, even if a
                    // request for the old URL was pending.
                    isWaitingForRefresh = false;
                    clearScrollListSignal.Fire();
                    programTabState.Loading.Value = true;
                });

            // Load when scroll reaches near bottom
            scrollRangeUpdatedSignal.AsObservable
                // only after first page of data is loaded
                .TakeUntilDestroy(this)
                .Where(range => programTabState.EventList.Value.Count > 0)
                .Where(range => range.max >= programTabState.EventList.Value.Count - LoadNextPageElementBuffer)
                .Where(_ => isWaitingForRefresh == false)
                .SelectMany(_ => 
                {
                    // Set before the request starts, so range updates that arrive during it are
                    // filtered out.
                    isWaitingForRefresh = true;
                    return programtabeventjson.LoadNextPage()
                        .CatchIgnore((System.Exception ex) =>
                        {
                            // The error is logged and swallowed so the outer stream keeps running,
                            // and clearing the flag lets the next scroll update retry.
                            Debug.Log("[Program Tab]" + ex.Message);
                            isWaitingForRefresh = false;
                        });
                })
                .Where(x => x != null)
                .Subscribe(jsonData =>
                {
                    // Copies the page results into a list so they can be appended.
                    var jsonDataResults = new List<ProgramTabEventData>(jsonData.results);

                    isWaitingForRefresh = false;
                    // Appends in place to the list already held in state, then rebuilds the date
                    // list from all events accumulated so far.
                    programTabState.EventList.Value.AddRange(jsonDataResults);
                    programTabState.SetProgramTabEventDateList(programTabState.EventList.Value);                
                }).AddTo(currentScrollDisposable);


            // Display list when the event list is set
            programTabState.EventList
                .TakeUntilDestroy(this)
                .Where(list => list != null)
                .Subscribe(list =>
                {
                    // Loading ends when a list arrives, and the builder is made from that same
                    // list instance.
                    programTabState.Loading.Value = false;
                    refreshScrollListSignal.Fire(programTabEventScrollListBuilder.Create(list));
                });
        }
        public class Factory : Zenject.Factory<ProgramTabEventScrollList>
        { }
    }
}
