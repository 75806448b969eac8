/*
 * Shows the category grid, two categories per row, and pages in more categories as the user
 * scrolls. Each non-null refreshResultList value clears the scroll list and rebuilds it from that
 * list. Near the end of the scroll range the next page is fetched, paired and appended, and the
 * force-notify on the list triggers that rebuild. isWaitingForRefresh keeps one page fetch running
 * at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UniRx;
using TaldeVik.UI;
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    public class ResultScrollList : MonoBehaviour
    {
        #region Injection Field
        [Inject] private ResultState resultState;
        [Inject] private ResultScrollListBuilder.Factory resultScrollListBuilder;
        [Inject] private RefreshScrollListSignal refreshScrollListSignal;
        [Inject] private ClearScrollListSignal clearScrollListSignal;
        [Inject] private ScrollRangeUpdatedSignal scrollRangeUpdatedSignal;
        [Inject] private IPaginatedDataSource<Results.ResultsTabJson> categoryDownloader;
        #endregion
        #region Private Field
        private bool isWaitingForRefresh;
        /// <summary>
        /// Counted in rows, each holding up to two categories.
        /// </summary>
        int LoadNextPageElementBuffer = 5;
        #endregion

        #region Lifeccycle Method
        void Start()
        {
            resultState
                .refreshResultList
                .Where(list => list != null)
                .TakeUntilDestroy(this)
                .Subscribe(list =>
                {
                    clearScrollListSignal.Fire();
                    refreshScrollListSignal.Fire(resultScrollListBuilder.Create(list));
                });

            // Paginating next page
            scrollRangeUpdatedSignal
                .AsObservable
                 //fetches the next event list when close to end
                .Where(range => resultState.refreshResultList.Value.Count > 0)
                .Where(range => range.max >= (resultState.refreshResultList.Value.Count - LoadNextPageElementBuffer))
                .Where(_ => !isWaitingForRefresh)
                .SelectMany(_ =>
                {
                    resultState.Loading.Value = true;
                    isWaitingForRefresh = true;
                    return categoryDownloader.LoadNextPage()
                        .CatchIgnore((System.Exception ex) =>
                        {
                            Debug.Log("[Results]" + ex.Message);
                            isWaitingForRefresh = false;
                            resultState.Loading.Value = false;
                        });
                })
                .Do(_ =>
                {
                    resultState.Loading.Value = false;
                    isWaitingForRefresh = false;
                })
                .Where(x => x != null)
                .TakeUntilDestroy(this)
                .Subscribe(data =>
                {
                    // The new page is paired into rows and appended in place, then force-notified
                    // through SetCategoryList so the first subscription redraws the grid.
                    resultState.refreshResultList.Value.AddRange(resultState.GetResultsHolderList(data.results));
                    resultState.SetCategoryList(resultState.refreshResultList.Value);
                });
        }

        #endregion
        #region Scroll Factory
        public class Factory : Factory<ResultScrollList>
        {

        }
        #endregion
    }
}
