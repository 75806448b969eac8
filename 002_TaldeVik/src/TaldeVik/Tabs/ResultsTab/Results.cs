/*
 * Drives the Results tab. It reads the current environment content, finds the link marked
 * "olympic-competition", fetches a small document naming the finished-events address, then loads
 * the first page of categories from it. Loaded categories are paired into rows and stored in
 * ResultState.refreshResultList, which the grid's scroll list watches. The shared Loading flag
 * drives the spinner, and the containers switch between the initial, loading and error states.
 */
using Zenject;
using UnityEngine.UI;
using UnityEngine;
using TaldeVik.Environment;
using TaldeVik.Data;
using UniRx;
using TaldeVik.Core;
using System.Linq;
using TMPro;
using System.Collections.Generic;
using TaldeVik.Utils;

namespace TaldeVik.Tabs.ResultsTab
{
    public class Results : TabBase
    {
        #region PublicField
        public TextMeshProUGUI value;
        public TextMeshProUGUI athlete;
        public Button goBack;
        #endregion
        #region SerialiazeField
        [SerializeField] private GameObject eventInfoContainer;
        [SerializeField] private GameObject eventListContainer;
        [SerializeField] private GameObject animatorContainer;
        [SerializeField] private GameObject emptyContainer;
        [SerializeField] private GameObject firstContainer;
        [SerializeField] private Animator loadingUI;
        #endregion
        #region PrivateField
        [Inject] private ImageAssetRepository imageAssetRepository;
        [Inject(Optional = true)] private EnvironmentProvider environmentProvider;
        [Inject] private ResultState resultState;
        [Inject] private IPaginatedDataSource<ResultsTabJson> categoryDownloader;
        #endregion
        readonly int LOADING_ANIM_BOOl = Animator.StringToHash("Show");
        #region JsonConvertClass
        [System.Serializable]
        public class ResultsTab
        {
            public string name;
            public string competition_name;
            public string results_url;
            public string result_category;
            public bool has_teams;
        }
        /// <summary>
        /// One grid row. tabRight stays null when a page has an odd count of categories.
        /// </summary>
        [System.Serializable]
        public class ResultsTabHolder
        {
            public ResultsTab tabLeft;
            public ResultsTab tabRight;
        }
        [System.Serializable]
        class BaseUrlJson
        {
            public string finished_events_url;
        }
        /// <summary>
        /// A page of categories; next is exposed as NextURL for the paginated data source.
        /// </summary>
        [System.Serializable]
        public class ResultsTabJson : IPaginatedData
        {
            public string next;
            public ResultsTab[] results;

            public string NextURL => next;
        }
        #endregion
        #region Lifecycle Method
        /// <summary>
        /// Starts with only the empty placeholder visible until a download begins.
        /// </summary>
        public void Awake()
        {
            emptyContainer.SetActive(true);
            animatorContainer.SetActive(false);
            eventListContainer.SetActive(false);
            firstContainer.SetActive(false);
        }
        /// <summary>
        /// Hides the spinner and the list, shows the empty placeholder again, then logs the error.
        /// </summary>
        private void DownloadError(string error)
        {
            animatorContainer.SetActive(false);
            emptyContainer.SetActive(true);
            eventListContainer.SetActive(false);
            firstContainer.SetActive(false);
            Debug.LogError("Failled loading the results tab" + error);
        }
        private void Start()
        {
            #region Downloader
            environmentProvider
                .CurrentContent
                .Where(game => game != null)
                .TakeUntilDestroy(this)
                .Do(game =>  imageAssetRepository.Add(game.image_assets))
                .Select(game => game.urls.FirstOrDefault(urlAsset => urlAsset.rel == "olympic-competition")?.href)
                .Where(url => !string.IsNullOrEmpty(url))
                .SelectMany(url =>
                {
                    resultState.Loading.Value = true;
                    emptyContainer.SetActive(false);
                    animatorContainer.SetActive(true);
                    eventListContainer.SetActive(true);
                    firstContainer.SetActive(true);
                    // Makes two requests in order: first the base document, then the first
                    // category page at its finished_events_url.
                    return FetchUtils<BaseUrlJson>.Fetch(url)
                        .SelectMany(data =>{
                            return categoryDownloader.LoadPage(data.finished_events_url);
                        })
                        .CatchIgnore((System.Exception ex) =>
                        {
                            resultState.Loading.Value = false;
                            DownloadError("Invalid or null json recieved: " + ex);
                        });
                })
                .Subscribe(data =>
                {
                    resultState.Loading.Value = false;
                    // On the first page the list is created from the paired results. For example,
                    // 5 categories become 3 rows, with the last tabRight null.
                    if (resultState.refreshResultList?.Value == null)
                    {
                        resultState.SetCategoryList(resultState.GetResultsHolderList(data.results));
                    }
                    else
                    { 
                        // An existing non-empty list gets the page appended in place and
                        // force-notified. An existing empty list leaves the page unused.
                        if (resultState.refreshResultList?.Value.Count > 0)
                        {
                            resultState.refreshResultList.Value.AddRange(resultState.GetResultsHolderList(data.results));
                            resultState.SetCategoryList(resultState.refreshResultList.Value); 
                        }
                    }
                });
            #endregion
            #region Subscriber
            // Turns the spinner and its animator bool on and off with every Loading change,
            // whether it comes from this tab or the scroll lists.
            resultState.Loading
                .TakeUntilDestroy(this)
                .Subscribe(loading =>
                {
                    loadingUI.SetBool(LOADING_ANIM_BOOl, loading);
                    animatorContainer.SetActive(loading);
                });
            #endregion
        }
        #endregion
        #region Controller
        private void BackktoEventList()
        {
            eventListContainer.SetActive(true);
            eventInfoContainer.SetActive(false);
            emptyContainer.SetActive(false);
            firstContainer.SetActive(true);
        }
        public void SetActiveItem(ResultsTabHolder _resultItem)
        {
            resultState.activeItem.Value = _resultItem;
        }
        /// <summary>
        /// A plain assignment, so passing the list already held does not notify subscribers, unlike
        /// SetCategoryList.
        /// </summary>
        public void setRefreshItem(List<ResultsTabHolder> _refreshResultList)
        {
            resultState.refreshResultList.Value = _refreshResultList;
        }
        #endregion
    }
}
