/*
 * Drives the program tab from three reactive chains set up in Awake. First, the current content's
 * competition URL is fetched into a date schedule. Second, the selected date's units URL is loaded
 * into an event list. Third, a loading flag shows or hides a loading animation. Data flows through
 * ProgramTabState, whose Url and list properties connect the chains, and fetch errors turn the
 * loading flag off and show the empty container.
 */
using UnityEngine;
using System.Linq;
using TaldeVik.Core;
using TaldeVik.Utils;
using UniRx;
using Zenject;
using TaldeVik.Environment;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTab : TabBase
    {
        #region Private Variables
        [SerializeField]
        private GameObject emptyContainer = null;
        [SerializeField]         
        private GameObject eventListContainer = null;
        [SerializeField]         
        private GameObject dateListContainer = null;
        [SerializeField]
        private GameObject animatorContainer = null;
        [SerializeField]
        private Animator loadingUI = null;
        private readonly int LOADING_ANIM_BOOl = Animator.StringToHash("Show");
        #endregion

        #region injections
        [Inject]
        private EnvironmentProvider environmentProvider = null;
        [Inject]
        private ProgramTabState programTabState = null;
        [Inject]
        private IPaginatedDataSource<ProgramTabEventList> programtabeventjson = null;
        [Inject]
        private ImageAssetRepository imageAssetRepository = null;
        #endregion

        #region private methods

        /// <summary>
        /// Shows the empty container and logs the error; callers clear the loading flag themselves.
        /// </summary>
        private void DownloadError(string error)
        {
            emptyContainer.SetActive(true);
            Debug.LogError("[Program Tab] Failled loading the Program tab " + error);
        }
        #endregion
        #region unity methods
        private void Awake()
        {
            //Show Empty on start up
            emptyContainer.SetActive(true);
            eventListContainer.SetActive(false);
            dateListContainer.SetActive(false);

            // Fetch Program Tab Events from URL.
            environmentProvider.CurrentContent
                .Where(game => game != null)
                .Do(game => imageAssetRepository.Add(game.image_assets))
                .TakeUntilDestroy(this)
                .Select(game => game.urls.FirstOrDefault(urlAsset => urlAsset.rel == "olympic-competition")?.href)
                .Where(url => !string.IsNullOrEmpty(url))
                .Do(url => programTabState.Loading.Value = true)
                .SelectMany(url => FetchUtils<ProgramTabData>.Fetch(url, null)
                    .CatchIgnore((System.Exception err) =>
                    { 
                        programTabState.Loading.Value = false;
                        DownloadError(err.Message);
                    }))
                .Do(x => programTabState.Loading.Value = false)
                .Where(data => data != null)
                .Subscribe(data =>
                {
                    programTabState.Loading.Value = false;
                    SetupDateList(data);
                    // SetupDateList may already have set Url to this same first units_url, and
                    // ReactiveProperty only notifies on a changed value, so the event list loads
                    // once. An empty schedule still shows the date list before DownloadError
                    // re-shows the empty container.
                    if (data.schedule.Length > 0)
                    {
                        programTabState.Url.Value = data.schedule[0].units_url;
                    }
                    else
                        DownloadError("Json valid for schedule but is empty");

                });

            //Fetch the Program Tab data based on the date selected.
            programTabState.Url
                .TakeUntilDestroy(this)
                .Where(url => url != null)
                .Select(url => programtabeventjson.LoadPage(url)
                    .CatchIgnore((System.Exception ex) =>
                    {
                        programTabState.Loading.Value = false;
                        DownloadError(ex.Message);
                    }))
                .Switch()
                .TakeUntilDestroy(this)
                .Subscribe(data =>
                {
                    SetupEventList(data);
                });

            //Add Loading Animation.
            programTabState.Loading
                .TakeUntilDestroy(this)
                .Subscribe(loading =>
                {
                    loadingUI.SetBool(LOADING_ANIM_BOOl, loading);
                    if (loading)
                    {
                        animatorContainer.SetActive(true);
                    }
                    else
                    {
                        animatorContainer.SetActive(false);
                    }
                });
        }

        private void SetupDateList(ProgramTabData data)
        {
            emptyContainer.SetActive(false);
            dateListContainer.SetActive(true);
            var setList = new System.Collections.Generic.List<ProgramTabDateData>(data.schedule);
            if (programTabState.ProgramTabDateList.Value == null)
            {
                programTabState.SetProgramTabDateList(setList);
            }
            else if (programTabState.ProgramTabDateList != null && setList.Except(programTabState.ProgramTabDateList.Value).Count() != 0)
            {
                programTabState.SetProgramTabDateList(setList);
            }
        }
        private void SetupEventList(ProgramTabEventList data)
        {
            eventListContainer.SetActive(true);
            var setList = new System.Collections.Generic.List<ProgramTabEventData>(data.results);
            if (programTabState.EventList.Value == null)
            {
                programTabState.SetProgramTabEventDateList(setList);
            }
            else if (programTabState.EventList.Value != null && setList.Except(programTabState.EventList.Value).Count() != 0)
            {
                programTabState.SetProgramTabEventDateList(setList);
            }

        }

        #endregion


    }

}
