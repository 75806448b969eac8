/*
 * Shows the conference ranking images for the two teams in the loaded game, one at a time inside a
 * scrolling area. When the data arrives, it looks up each team's conference, loads the ranking
 * image and button art, and sizes the images and the scroll content. ChangeRankingConference then
 * switches which image and button are active. If both teams share a conference, the second button
 * and image are hidden. With useOfflineData set, only the conference buttons are hidden and
 * nothing is loaded.
 */
using TaldeVik.Core;
using System;
using UnityEngine;

public class FootballRankingTab : TabBase
{
    /// <summary>
    /// When set, HandleDatabaseLoaded hides the conference buttons and leaves the images untouched.
    /// </summary>
    [SerializeField] private bool useOfflineData;

    [SerializeField] private URLImage ranking1Data;
    [SerializeField] private URLImage ranking2Data;
    [SerializeField] private RectTransform scrollContentRect;
    /// <summary>
    /// Scaled image heights used to size the scroll content, computed in HandleDatabaseLoaded.
    /// </summary>
    private float ranking1Height;
    private float ranking2Height;

    private string conference1RankingURL;
    private string conference2RankingURL;

    [SerializeField] private ConferenceButton vbConf1;
    [SerializeField] private ConferenceButton vbConf2;

    [SerializeField] private ScrollingSystem ourScrollingSystem;

    /// <summary>
    /// Two comma-separated data addresses; the same string is passed to Unsubscribe.
    /// </summary>
    private string dataAddress = "game|teams,game|conferenceData"; 
    
    void Start ()
    {
        GameDataManager.instance.Subscribe(dataAddress, HandleDatabaseLoaded);
	}

    void OnDestroy()
    {
        GameDataManager.instance.Unsubscribe(dataAddress, HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded(SolveTor.Database database)
    {
        if (useOfflineData)
        {
            if (vbConf1.selectionButton != null)
            {
                vbConf1.selectionButton.gameObject.SetActive(false);
            }

            if (vbConf2.selectionButton != null)
            {
                vbConf2.selectionButton.gameObject.SetActive(false);
            }

            return;
        }

        SolveTor.FootballGameDatabase game = database as SolveTor.FootballGameDatabase;

        string homeTeamID = game.game.homeTeamID;
        string awayTeamID = game.game.awayTeamID;

        // The home team's conference drives the first ranking and the away team's the second.
        string conferenceTeam1ID = game.game.teams[homeTeamID].conferenceID;
        string conferenceTeam2ID = game.game.teams[awayTeamID].conferenceID;

        conference1RankingURL = game.game.conferences[conferenceTeam1ID].rankingStandingsURL;
        conference2RankingURL = game.game.conferences[conferenceTeam2ID].rankingStandingsURL;

        ranking1Data.SetImage(conference1RankingURL);
        ranking2Data.SetImage(conference2RankingURL);

        if (vbConf1.selectionButton != null)
        {
            // Down and selected states use the selected art; the up state uses the normal art.
            vbConf1.downImage.SetImage(game.game.conferences[conferenceTeam1ID].rankingButtonURLSelected);
            vbConf1.upImage.SetImage(game.game.conferences[conferenceTeam1ID].rankingButtonURL);
            vbConf1.selectedImage.SetImage(game.game.conferences[conferenceTeam1ID].rankingButtonURLSelected);

            vbConf1.selectionButton.Init(() =>
            {
                ChangeRankingConference(true);
            });
        }

        // With a shared conference there is nothing to switch to, so the second button and image
        // are hidden.
        if (conferenceTeam1ID != conferenceTeam2ID )
        {
            if (vbConf2.selectionButton != null)
            {
                vbConf2.downImage.SetImage(game.game.conferences[conferenceTeam2ID].rankingButtonURLSelected);
                vbConf2.upImage.SetImage(game.game.conferences[conferenceTeam2ID].rankingButtonURL);
                vbConf2.selectedImage.SetImage(game.game.conferences[conferenceTeam2ID].rankingButtonURLSelected);

                vbConf2.selectionButton.Init(() =>
                {
                    ChangeRankingConference(false);
                });
            }
        }
        else
        {
            if (vbConf2.selectionButton != null)
            {
                vbConf2.selectionButton.gameObject.SetActive(false);
            }

            ranking2Data.gameObject.SetActive(false);
        }

        RectTransform rankingRect1 = ranking1Data.gameObject.GetComponent<RectTransform>();
        // The image rect gets the unscaled height, while the scroll content gets it multiplied by
        // the rect's y scale. A 2000-unit image at scale 0.5 gives a 2000-tall rect and 1000 units
        // of content height.
        float imageHeight1 = game.game.conferences[conferenceTeam1ID].rankingStandingImageHeight;
        ranking1Height = imageHeight1 * ranking1Data.gameObject.GetComponent<RectTransform>().localScale.y;
        rankingRect1.sizeDelta = new Vector2(rankingRect1.sizeDelta.x, imageHeight1);

        RectTransform rankingRect2 = ranking2Data.gameObject.GetComponent<RectTransform>();
        float imageHeight2 = game.game.conferences[conferenceTeam2ID].rankingStandingImageHeight;
        ranking2Height = imageHeight2 * ranking2Data.gameObject.GetComponent<RectTransform>().localScale.y;
        rankingRect2.sizeDelta = new Vector2(rankingRect2.sizeDelta.x, imageHeight2);
        
        // Starts on the home team's conference.
        ChangeRankingConference(true);
    }

    /// <summary>
    /// Shows one ranking image and marks its button selected and the other unselected. It then
    /// sizes the scroll content to that image's scaled height and resets the scrolling system for
    /// the new size.
    /// </summary>
    public void ChangeRankingConference(bool isFirstConferenceSelected)
    {
        if (isFirstConferenceSelected)
        {
            ranking1Data.gameObject.SetActive(true);
            ranking2Data.gameObject.SetActive(false);
            if (vbConf1.selectionButton != null)
            {
                vbConf1.selectionButton.SetIsSelected(true);
            }

            if (vbConf2.selectionButton != null)
            {
                vbConf2.selectionButton.SetIsSelected(false);
            }

            scrollContentRect.sizeDelta = new Vector2(scrollContentRect.sizeDelta.x, ranking1Height);
        }
        else
        {
            ranking1Data.gameObject.SetActive(false);
            ranking2Data.gameObject.SetActive(true);
            vbConf2.selectionButton.SetIsSelected(true);
            if (vbConf1.selectionButton != null)
            {
                vbConf1.selectionButton.SetIsSelected(false);
            }
            scrollContentRect.sizeDelta = new Vector2(scrollContentRect.sizeDelta.x, ranking2Height);
        }

        ourScrollingSystem.ResetScrollingSystem();
    }

    [Serializable]
    public class ConferenceButton
    {
        public VRButton selectionButton;
        public URLImage upImage;
        public URLImage downImage;
        public URLImage selectedImage;
    }
}
