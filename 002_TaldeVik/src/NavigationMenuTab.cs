/*
 * Builds the navigation menu for the current environment content and switches content videos from
 * it. For each non-null content, Awake downloads the JSON at the URL whose rel is
 * Content.navigationURL and rebuilds one MenuTabItem per tab. It then keeps the content's video
 * list and selects the button that matches the current video. A click deselects all buttons and
 * loads a video chosen by the tab's type. "mosaic", "replay" and "main-window" pick a video by
 * fixed rules, "sponsor-corner" turns the player camera instead, and any other type loads the
 * first video whose id contains that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TaldeVik;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Utils;
using Redux;
using UniRx;
using Zenject;

public class NavigationMenuTab : TabBase
{

    [Serializable]
    class MenuTabJson
    {
        public ButtonMenu[] tabs;
    }

    [Serializable]
    class ButtonMenu
    {
        public string backgroundUrl;
        public string buttonName;
        public string type;
    }

    [SerializeField]
    private Transform listRoot;
    /// <summary>
    /// Null until the first menu JSON arrives; selection is skipped while it is null.
    /// </summary>
    private List<MenuTabItem> menuButtons;
    [SerializeField]
    private GameObject template;
    private MenuTabJson menuTabJson;
    /// <summary>
    /// Content videos in order; the first one is treated as the main view.
    /// </summary>
    private List<ContentVideo> povs;
    private DownloadAndParseFromURL downloader;
    /// <summary>
    /// Set when no button matched the current video; LookAtSponsor selects it again.
    /// </summary>
    private MenuTabItem mainWindow;

    [Inject]
    Redux.Store store;
    [Inject]
    private EnvironmentProvider environmentProvider;

    private string navigationURL;

    private void Awake()
    {
        this.environmentProvider.CurrentContent
            .Where(game => game != null)
            .SelectMany(game =>
            {
                // A missing url list or a missing asset leaves navigationURL null.
                navigationURL = game.urls?.FirstOrDefault(urlAsset => urlAsset.rel == Content.navigationURL)?.href;
                // Download errors are logged and swallowed, so that content gets no new menu.
                return ObservableWWW.Get(navigationURL).CatchIgnore((WWWErrorException ex) =>
                {
                    this.DownloadError(ex.RawErrorMessage);
                });
            })
            .Do(this.DeserializeAndSendToView)
            .Do(env =>
            {
                // The videos are read from the provider's current value, not from the value this
                // pipeline emitted.
                this.HandleGameDatabase(environmentProvider.CurrentContent.Value.ContentVideos);
            })
            .TakeUntilDestroy(this)
            .Subscribe(
                env =>
                {
                    this.PovManagerOnChangedStadiumView(environmentProvider.CurrentContentVideo.Value);
                }
            );
    }

    private void PovManagerOnChangedStadiumView(ContentVideo gamePov)
    {
        if (gamePov == null || this.menuButtons == null)
            return;
        // Only the video id is lowercased, so types must be lowercase to match; for example, id
        // "Final_Replay" matches type "replay". The first button in JSON order wins.
        var button = this.menuButtons.FirstOrDefault(menu => gamePov.VideoId.ToLower().Contains(menu.GetType()));
        if(button != null)
        {
            this.UnselectEverything();
            button.SetActive(true);
        }
        else
        {
            // No type matched, so the "main-window" button is selected if one exists.
            this.mainWindow = this.menuButtons.FirstOrDefault(menu => menu.GetType() == "main-window");
            if(this.mainWindow != null)
            {
                this.UnselectEverything();
                this.mainWindow.SetActive(true);
            }
            
        }
    }

    private void HandleGameDatabase(List<ContentVideo> contentVideos)
    {
        if(this.downloader == null)
        {
            // The component is added at most once per object.
            this.downloader = base.gameObject.AddComponent<DownloadAndParseFromURL>();
        }
        this.povs = contentVideos;
        
    }

    private void DownloadError(string error)
    {
        Debug.LogError("Failled loading the menu tab");
    }

    private void DeserializeAndSendToView(string json_string)
    {
        this.menuTabJson = JsonUtility.FromJson<MenuTabJson>(json_string);
        if (this.menuButtons != null)
        {
            // Old buttons are destroyed so that rebuilding never duplicates entries.
            foreach (var oldButton in this.menuButtons)
                GameObject.Destroy(oldButton.gameObject);
        }
        // tabs must be non-null.
        this.menuButtons = new List<MenuTabItem>(this.menuTabJson.tabs.Length);
        string text;
        foreach (var tab in this.menuTabJson.tabs)
        {
            var currentTab = tab;
            var newUIButton = GameObject.Instantiate(this.template, this.listRoot).GetComponent<MenuTabItem>();
            newUIButton.transform.Reset();
            // The label is localized from buttonName before Init splits it on spaces.
            text = LorraRex.LocManager.LocalizeString(currentTab.buttonName);
            newUIButton.Init(text, currentTab.backgroundUrl, currentTab.type);
            // The closure keeps this tab's type for the click.
            newUIButton.SetAction(() =>
            {
                UnselectEverything();
                LoadMenuByType(currentTab.type);
            });
            menuButtons.Add(newUIButton);
        }
    }

    private void UnselectEverything()
    {
        foreach (var button in this.menuButtons)
        {
            button.SetActive(false);
        }
    }

    private void LoadMenuByType(string type)
    {
        if(type == "mosaic")
            this.LoadMosaic();
        else if(type == "replay")
            this.LoadReplay();
        else if(type == "main-window")
            this.LoadMainPov();
        else if (type == "sponsor-corner")
            LookAtSponsor();
        else
            this.Load(type);
    }

    private void LookAtSponsor()
    {
        System.Action lambda = () =>
        {
            // sets the head back to looking normaly
            Transform playerTransform = GameObject.FindGameObjectWithTag("PlayerCamera").transform;
            Quaternion cameraPlayerRotation = playerTransform.localRotation;
            cameraPlayerRotation.y = 0;
            playerTransform.localRotation = cameraPlayerRotation;
            // XR tracking is recentered unless PlatformManager.IsMagicWindow() returns true.
            if (!PlatformManager.IsMagicWindow())
            {
                UnityEngine.XR.InputTracking.Recenter();
            }
            // then set back the look in the opposite from where we came
            cameraPlayerRotation.y = 180;
            playerTransform.localRotation = cameraPlayerRotation;

            // After the turn, the main-window button becomes the selected one, if it is known.
            this.UnselectEverything();
            if(this.mainWindow != null)
                this.mainWindow.SetActive(true);
        };

        lambda.Invoke();
    }

    private void LoadMainPov()
    {
        // First throws InvalidOperationException when povs is empty.
        environmentProvider.LoadContentVideo(this.povs.First().VideoId);
    }

    private void LoadReplay()
    {
        // Throws if no video id contains "replay".
        environmentProvider.LoadContentVideo(povs.First(pov => pov.VideoId.ToLower().Contains("replay")).VideoId);
    }

    private void LoadMosaic()
    {
        environmentProvider.LoadContentVideo(povs.First(pov => pov.VideoId.ToLower().Contains("mosaic")).VideoId);
    }

    private void Load(string type)
    {
        // The type is matched against the lowercased video id.
        environmentProvider.LoadContentVideo(povs.First(pov => pov.VideoId.ToLower().Contains(type)).VideoId);
    }

    public void GoBack()
    {
        // Switches only when the current video is not already the first one.
        if (environmentProvider.CurrentContentVideo.Value.VideoId != povs.First().VideoId)
            this.LoadMainPov();
    }
}
