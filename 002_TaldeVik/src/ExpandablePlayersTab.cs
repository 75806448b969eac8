/*
 * Fills a two-team player roster whenever the current content resolves to soccer game data. SetTab
 * sets both team names and flags, then InitScroller builds each team's scrollable list of toggle
 * rows. Switching a row on sends that player's details to the team's shared PlayerInfoDisplay
 * through ApplyPlayerData. SetTab must store cultureTextInfo before any row is built or clicked,
 * because both name-formatting steps read it.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;
using TaldeVik;
using TaldeVik.Tabs.Info;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Core;
using TaldeVik.Stats;

public class ExpandablePlayersTab : TabBase
{
    /// <summary>
    /// Indexes into teamDisplays: Home is 0 and Away is 1, so the serialized array needs at least
    /// two entries in that order.
    /// </summary>
    private enum TeamIndex
    {
        Home,
        Away
    }

    /// <summary>
    /// Pairs one team's player list with the detail panel that its rows fill when switched on.
    /// </summary>
    [Serializable]
    public class TeamDisplay
    {
        public ExpandibleScroller scroller;
        public PlayerInfoDisplay playerInfoDisplay;
    }

    [Serializable]
    public class PlayerInfoDisplay
    {
        public URLImage portrait;
        public TextMeshProUGUI name;
        public TextMeshProUGUI position;
        public TextMeshProUGUI number;
        public TextMeshProUGUI age;
        public TextMeshProUGUI weight;
        public TextMeshProUGUI height;
        public TextMeshProUGUI nationality;
    }

    [SerializeField]
    private TeamDisplay[] teamDisplays;

    [Inject] private ImageAssetRepository imageAssetRepository;
    [Inject] private IContentRepository contentRepository;
    [Inject] private EnvironmentProvider environmentProvider;
    [Inject] private IGameDataRepository gameDataRepository;

    private const string homeTeamFlagId = "country-flag-home";
    private const string awayTeamFlagId = "country-flag-away";

    private bool teamsLoaded;
    private bool gamesLoaded;
    
    [SerializeField] private TextMeshProUGUI homeTeamNameText;
    [SerializeField] private TextMeshProUGUI awayTeamNameText;
    [SerializeField] private URLImage team1Display;
    [SerializeField] private URLImage team2Display;
    
    /// <summary>
    /// Set by SetTab from the localization culture, then read by InitScroller and by every later
    /// row click.
    /// </summary>
    private TextInfo cultureTextInfo;
    private IDisposable contentAssetsSubscription;

    /// <summary>
    /// Each non-null content triggers a game-data lookup, and every non-null result rebuilds the
    /// tab until this component is destroyed.
    /// </summary>
    private void Start()
    {
        environmentProvider.CurrentContent
            .Where(content => content != null)
            .TakeUntilDestroy(this)
            .SelectMany(content => gameDataRepository.Find(new GameDataIdSpec(content.id)))
            .Where(gameData => gameData != null)
            .Subscribe(SetTab);
    }
    
    private void SetTab(BaseGameData gameData)
    {
        var currentCulture = LorraRex.LocUtils.GetCurrentCultureInfoSupportedByLocalization();
        cultureTextInfo = currentCulture.TextInfo;
        
        SolveTor.SoccerTeam firstTeam = default;
        SolveTor.SoccerTeam secondTeam = default;
        // A hard cast, so game data that is not SoccerGameData throws InvalidCastException here
        // instead of being skipped.
        SolveTor.SoccerGameData gameDatabase = (SolveTor.SoccerGameData)gameData;

        // Disposing the previous subscription keeps repeated SetTab calls from stacking
        // image-asset subscriptions.
        contentAssetsSubscription?.Dispose();
        contentAssetsSubscription = environmentProvider.CurrentContent
            .Where(content => content != null)
            .TakeUntilDestroy(this)
            .SelectMany(content => contentRepository.Find(new ContentIdSpec(content.id)))
            .Subscribe(content =>
                       {
                           imageAssetRepository.Add(content.image_assets);
                       });
            
        // FirstOrDefault yields null when no team has the ID, and the name writes below check for
        // that.
        firstTeam = gameDatabase.teams.elements.FirstOrDefault(x => x.teamID == gameDatabase.homeTeamID);
        secondTeam = gameDatabase.teams.elements.FirstOrDefault(x => x.teamID == gameDatabase.awayTeamID);

        team1Display.SetImage(imageAssetRepository.GetUrl(homeTeamFlagId));
        if (homeTeamNameText != null && firstTeam != null)
        {
            homeTeamNameText.text = firstTeam.name.ToUpper();
        }

        team2Display.SetImage(imageAssetRepository.GetUrl(awayTeamFlagId));
        if (awayTeamNameText != null && secondTeam != null)
        {
            awayTeamNameText.text = secondTeam.name.ToUpper();
        }
        
        SolveTor.SoccerGameData soccerGameDatabase = (SolveTor.SoccerGameData)gameData;
        // A missing team only makes InitScroller log an error and leaves that list as it was.
        InitScroller(soccerGameDatabase.teams.elements.FirstOrDefault(x => x.teamID == soccerGameDatabase.homeTeamID), teamDisplays[(int)TeamIndex.Home]);
        InitScroller(soccerGameDatabase.teams.elements.FirstOrDefault(x => x.teamID == soccerGameDatabase.awayTeamID), teamDisplays[(int)TeamIndex.Away]);
    }

    private void InitScroller(SolveTor.SoccerTeam team, TeamDisplay teamDisplay)
    {
        if (team == null)
        {
            Debug.LogError("Failed to find team");
            return;
        }
        
        // Init gets the player count and returns the row objects, which are then matched to
        // players by the same index i.
        var playerElements = teamDisplay.scroller.Init(team.playersTabData.playerData.elements.Length);

        for (var i = 0; i < playerElements.Length; i++)
        {
            ExpandablePlayersTabListElement eptle = playerElements[i].GetComponent<ExpandablePlayersTabListElement>();
            SolveTor.SoccerPlayer sPlayer = team.playersTabData.playerData.elements[i];
            eptle.numberText.text = sPlayer.number;

            // ToTitleCase leaves all-capital words unchanged, so the name is lowercased first:
            // "SMITH J" becomes "smith j" and then "Smith J".
            string lowercaseName = team.playersTabData.playerData.elements[i].displayNameShort.ToLower();
            eptle.nameText.text = cultureTextInfo.ToTitleCase(lowercaseName);
            
            eptle.metaText.text = team.playersTabData.playerData.elements[i].positionAbbr;
            // True for i = 0, 2, 4 and so on, so the first row and every second row after it get
            // the dark background.
            bool oddRow = i % 2 == 0;
            eptle.darkBackground.SetActive(oddRow);
            
            // sPlayer is a new local on each pass, so each handler keeps its own player. Switching
            // a row off does nothing, and the subscription lasts until the tab is destroyed.
            eptle.button
                .OnValueChangedAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(isOn =>
                {
                    if (isOn)
                    {
                        ApplyPlayerData(teamDisplay.playerInfoDisplay, sPlayer);
                    }
                });
        }
        
        if (playerElements.Length == 0)
        {
            return;
        }

        // The direct Invoke fills the detail panel even if the toggle is already on, when setting
        // isOn alone raises no change event. Setting isOn then shows the row as selected.
        playerElements[0].GetComponent<ExpandablePlayersTabListElement>().button.onValueChanged.Invoke(true);
        playerElements[0].GetComponent<ExpandablePlayersTabListElement>().button.isOn = true;
    }

    private void ApplyPlayerData(PlayerInfoDisplay display, SolveTor.SoccerPlayer playerData)
    {
        display.name.text = cultureTextInfo.ToTitleCase(playerData.displayNameLong.ToLower());
        display.position.text = playerData.position;
        // Each line is a colored localized label followed by the raw value: label "L" and value 24
        // give "<color=#FAF2A2>L:</color> 24".
        display.number.text = MakeTitle("76E01RMIOU") + playerData.number;
        display.age.text = MakeTitle("6UPLV5M65J") + playerData.age;
        display.weight.text = MakeTitle("C7G75182DZ") + playerData.weight;
        display.height.text = MakeTitle("OQQBVPFAZC") + playerData.height;
        display.nationality.text = MakeTitle("VDEUPPMLYW") + playerData.nationality;
        display.portrait.SetImage(playerData.photoURL);
    }

    /// <summary>
    /// Localizes locID and wraps it in a TextMeshPro color tag with a trailing colon and space,
    /// ready for a value to be appended.
    /// </summary>
    private static string MakeTitle(string locID)
    {
        string locString = LorraRex.LocManager.LocalizeString(locID);
        return $"<color=#FAF2A2>{locString}:</color> ";
    }
}
