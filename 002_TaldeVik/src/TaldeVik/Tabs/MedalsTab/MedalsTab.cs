/*
 * Fetches medal standings for the current game content and publishes them as a reactive list for
 * the scroll list to render. Starting from the environment's current content, MedalsTab registers
 * its image assets and follows the content url tagged olympic-competition to a JSON holding
 * medal_summary_url. It then fetches that summary and marks alternate rows. A loader and a no-data
 * text are toggled around the fetch, and SetRefeshMedalsList publishes the result through
 * refreshMedalsList.
 */
using Google.ProtocolBuffers;
using TaldeVik.Environment;
using TaldeVik.Extensions;
using TaldeVik.Utils;
using SolveTor;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Tabs.MedalsTab
{
    public class MedalsTab : TabBase
    {
        public ReactiveProperty<MedalsData> activeItem = new ReactiveProperty<MedalsData>();

        public ReactiveProperty<List<MedalsData>> refreshMedalsList = new ReactiveProperty<List<MedalsData>>();

        [SerializeField] private GameObject noDataText;

        [SerializeField] private GameObject loader;
        [SerializeField] private GameObject dataContainer;

        private BaseUrlJson baseUrlJson;
        private string dataAddress = "game";

        private DownloadAndParseFromURL downloader;

        private MedalsTabJson medalsTabJson;

        [Inject]
        private ImageAssetRepository imageAssetRepository;

        /// <summary>
        /// Optional: without a provider, the null-conditional in Start skips the whole subscription
        /// and the tab keeps its no-data state.
        /// </summary>
        [InjectOptional]
        private EnvironmentProvider environmentProvider;

        public class MedalsTabJson
        {
            public MedalsData[] medals;
        }

        [Serializable]
        private class BaseUrlJson
        {
            public string medal_summary_url;
        }

        private void DownloadError(string error)
        {
            loader.SetActive(false);
            SetDataContainerOnAndOff(true);
            Debug.LogError("Failled loading the medals tab" + error);
        }

        private void Awake()
        {
            // Starts in the no-data state with the loader hidden until a fetch finishes.
            loader.SetActive(false);
            SetDataContainerOnAndOff(true);
        }

        private void Start()
        {
            // Any error in either fetch is reported through DownloadError and ends the chain, so
            // later content changes are no longer fetched.
            environmentProvider?.CurrentContent
                .Where(game => game != null)
                .TakeUntilDestroy(this)
                .Do(content => imageAssetRepository.Add(content.image_assets))
                .Select(content => content.urls.FirstOrDefault(urlAsset => urlAsset.rel == "olympic-competition")?.href)
                .Where(url => !string.IsNullOrEmpty(url))
                .SelectMany(url =>
                {
                    // The loader appears only once a non-empty url has been found.
                    loader.SetActive(true); 
                    return FetchUtils<BaseUrlJson>.Fetch(url);
                })
                .SelectMany(data =>
                {
                    return FetchUtils<MedalsTabJson>.Fetch(data.medal_summary_url);
                })
                .CatchIgnore((Exception ex) => { DownloadError("Invalid or null json recieved"); })
                .Subscribe(data =>
                {
                    // An empty medals array hides the loader but leaves the data container and
                    // no-data text as they were.
                    loader.SetActive(false);
                    if (data.medals.Length > 0)
                    {
                        SetDataContainerOnAndOff(false);
                        
                        // Items are tagged in place by position: i = 0 gets true, 1 gets false, 2
                        // gets true, which the list element maps to even and odd colours.
                        var refreshList = data.medals.Select((item, i) =>
                        {
                            if (i % 2 == 0)
                            {
                                item.index = true;
                            }
                            else
                            {
                                item.index = false;
                            }

                            return item;
                        }).ToList();
                        
                        // A first list is always published; later lists are published only when
                        // Except, using MedalsData's default equality, finds an item missing from
                        // the current one.
                        if (refreshMedalsList.Value == null)
                        {
                            SetRefeshMedalsList(refreshList);
                        }
                        else if (refreshMedalsList != null && refreshList.Except(refreshMedalsList.Value).Count() != 0)
                        {
                            SetRefeshMedalsList(refreshList);
                        }
                    }
                });
        }

        /// <summary>
        /// Passing true shows the no-data text and hides the data container; false does the
        /// opposite.
        /// </summary>
        public void SetDataContainerOnAndOff(bool noDataTextState)
        {
            dataContainer.SetActive(!noDataTextState);
            noDataText.SetActive(noDataTextState);
        }

        public void SetActiveItem(MedalsData _activeItem)
        {
            activeItem.Value = _activeItem;
        }
        
        public void SetRefeshMedalsList(List<MedalsData> _refreshMedalsList)
        {
            refreshMedalsList.Value = _refreshMedalsList;
        }
    }
}
