/*
 * Loads and shows the result entries of one category, page by page. Each new non-null
 * ResultState.url clears the list and starts a fresh first-page load, dropping any earlier load
 * still running. Near the end of the scroll range the next page is loaded and appended. Every
 * non-empty change to ResultState.resultlist rebuilds the scroll list through a new builder.
 * isWaitingForRefresh and ResultState.Loading together keep one page load running at a time and
 * drive the spinner.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using TaldeVik.UI;
using UniRx;
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    public class ResultInfoScrollList : MonoBehaviour
    {
        #region Injection Field
        [Inject] private ResultInfoScrollListBuilder.Factory resultInfoScrollListBuilder;
        [Inject] private RefreshScrollListSignal refreshScrollListSignal;
        [Inject] private ClearScrollListSignal clearScrollListSignal;
        [Inject] private ResultState resultState;
        [Inject] private IPaginatedDataSource<ResultsInfoJson> resultInfoJson;
        [Inject] private ScrollRangeUpdatedSignal scrollRangeUpdatedSignal;
        #endregion
        #region Private Field
        ResultsInfoTab resultInfo;
        private CompositeDisposable currentScrollDisposable = new CompositeDisposable();
        private const int LoadNextPageElementBuffer = 10;
        /// <summary>
        /// Set while a page load runs; the pagination stream checks it so scrolling cannot start a
        /// second load.
        /// </summary>
        private bool isWaitingForRefresh = false;
        #endregion
        #region Lifecycle Method
        void Start()
        {
            resultState.url
            .TakeUntilDestroy(this)
            .Where(url => url != null)
            .Do(_ => clearScrollListSignal.Fire())
            .Select(url =>
            {
                Debug.Log(resultState.Loading);
                isWaitingForRefresh = true;
                resultState.Loading.Value = true;
                // Empties resultlist at once. The rebuild subscription skips empty lists, and the
                // clear signal has already removed the old rows.
                resultState.SetEventList(new List<ResultsInfoTab>());
                Debug.Log($"[Result Info] {url}");
                return resultInfoJson.LoadPage(url)
                    .CatchIgnore((System.Exception ex) => 
                    {
                        Debug.Log("[Results info]" + ex.Message); 
                        isWaitingForRefresh = false;
                        resultState.Loading.Value = false;
                    });
            })
            .Switch()
            .Subscribe(data =>
            {
                isWaitingForRefresh = false;
                resultState.Loading.Value = false;
                resultState.SetEventList(new List<ResultsInfoTab>(data.results));
            });
            scrollRangeUpdatedSignal
                .AsObservable
                //fetches the next event list when close to end
                .Where(range => resultState.resultlist.Value.Count > 0)
                .Where(range => range.max >= (resultState.resultlist.Value.Count - LoadNextPageElementBuffer))
                .Where(_ => !isWaitingForRefresh)
                .SelectMany(_ =>
                {
                    isWaitingForRefresh = true;
                    resultState.Loading.Value = true;
                    return resultInfoJson.LoadNextPage()
                        .CatchIgnore((System.Exception ex) =>
                        {
                            Debug.Log("[Results info]" + ex.Message);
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
                .Subscribe(jsonData =>
                {
                    var resultInfoJsonList = new List<ResultsInfoTab>(jsonData.results);
                    isWaitingForRefresh = false;
                    resultState.Loading.Value = false;
                    resultState.resultlist.Value.AddRange(resultInfoJsonList);
                    // AddRange changed the list in place, so the same reference is force-notified.
                    // A plain assignment of that same list would not notify.
                    resultState.resultlist.SetValueAndForceNotify(resultState.resultlist.Value);
                });

            // Each non-empty list produces a new builder holding the whole list.
            resultState.resultlist
                .Where(list => list != null && list.Count > 0)
                .TakeUntilDestroy(this)
                .Subscribe(list =>refreshScrollListSignal.Fire(resultInfoScrollListBuilder.Create(list)));
        }
        #endregion
        #region Scroll Factory
        public class Factory : Factory<ResultInfoScrollList>
        {

        }
        #endregion
    }
}
