/*
 * Shows one esports match fetched as JSON from a URL in the current environment content. Start
 * listens for content changes and picks the URL whose rel is "EsportsMatchTab". FetchAndSendData
 * polls that URL at once and then every refreshRate seconds, parses each response into
 * EsportsMatchData and calls UpdateMatchTabView only when the match id changes. UpdateMatchTabView
 * either shows the placeholder, or fills the logos, clears both player lists and fills each team
 * slot through SetTeamData.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using TMPro;
using TaldeVik.Core;
using TaldeVik.Environment;
using TaldeVik.States;

/// <summary>
/// JsonUtility fills these fields by name, so each field name must match its JSON key.
/// </summary>
[Serializable]
public class EsportsMatchData
{
    /// <summary>
    /// Compared against gameId on every poll to decide whether the view is rebuilt.
    /// </summary>
    public float id;
    public string gameID;
    public string gameLogoImage;
    public string tournamentURL;
    public string tournamentName;
    public int version;
    public string matchupLeftImage;
    public string matchupRightImage;
    public bool setDisabledText;
    public string scheduledAt;
    public string matchupBackgroundImage;
    /// <summary>
    /// The team at index 0 fills playerList1, and any other index fills playerList2; each index
    /// also fills its own teamList slot.
    /// </summary>
    public TeamsData[] teams;
}

[Serializable]
public class PlayerData
{
    public string flagImage;
    public string name;
}
[Serializable]
public class TeamsData
{
    public string name;
    public string flagImage;
    public string logoImage;
    public string score;
    public int winRate;
    /// <summary>
    /// Negative values are shown as losses: -3 becomes "-3 LOSSES" and 4 becomes "4 WINS".
    /// </summary>
    public int winStreak;
    public PlayerData[] players;
}


public class EsportsMatchTab : TabBase
{
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private GameObject placeholderImage;
    [SerializeField]
    private GameObject teamDetails;
    [SerializeField]
    private URLImage backgroundImage;
    [SerializeField]
    private URLImage gameLogo;
    [SerializeField]
    private TextMeshProUGUI matchInfos;
    /// <summary>
    /// One set of texts per team index; it needs at least as many entries as the JSON has teams.
    /// </summary>
    [SerializeField]
    private teams[] teamList;
    [SerializeField]
    private Transform playerList1;
    [SerializeField]
    private Transform playerList2;
    [SerializeField]
    private GameObject matchTabPrefab;
    [SerializeField]
    private EnvironmentProvider environmentProvider;

    private string dataAddress = "game";
    private IDisposable dataFetcher;
    /// <summary>
    /// Poll period in seconds: with 30, requests go out at 0 s, 30 s, 60 s and so on.
    /// </summary>
    private int refreshRate = 30;
    /// <summary>
    /// Id of the match last received; -1 means none has arrived yet.
    /// </summary>
    private float gameId = -1;
    // Start is called before the first frame update
    void Start()
    {
        this.environmentProvider.CurrentContent
            .Where(game => game != null)
            .Subscribe(x =>
            {
                // Without a matching asset, jsonUrl is null and is still passed on.
                var urlAsset = x.urls.FirstOrDefault(asset => asset.rel == "EsportsMatchTab");
                var jsonUrl = urlAsset?.href;
                FetchAndSendData(jsonUrl);
            });
    }


    void FetchAndSendData(string jsonUrl)
    {
        // Stops the previous poll so that a content change never leaves two timers running.
        if (this.dataFetcher != null)
            this.dataFetcher.Dispose();
       this.dataFetcher =  Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(this.refreshRate))
            .SelectMany((_) =>
            {
                // A failed download is logged and ends only that tick's request, so the timer
                // keeps firing.
                return ObservableWWW.Get(jsonUrl)
                    .CatchIgnore((WWWErrorException ex) => Debug.Log("Download Error"));
            })
            .TakeUntilDestroy(this)
            .Select(JsonUtility.FromJson<EsportsMatchData>)
            .CatchIgnore((WWWErrorException ex) =>
            {
                Debug.Log("Download Error");
            })
            .Subscribe(data =>
            {
                // Example: polls returning ids 7, 7 and 8 rebuild the view on the first and third
                // only.
                if(gameId == -1 || gameId != data.id)
                {
                    UpdateMatchTabView(data);
                }
                // Stored even when nothing was rebuilt, so the next poll compares against the
                // latest id.
                gameId = data.id;
            });
    }


    public void UpdateMatchTabView(EsportsMatchData data)
    {
        // A null or empty gameID means there is no match, so the whole view is hidden behind the
        // placeholder.
        if (String.IsNullOrEmpty(data.gameID))
        {
            this.root.SetActive(false);
            this.placeholderImage.SetActive(true);
        }
        else
        {
            this.root.SetActive(true);
            this.placeholderImage.SetActive(false);
            SetLogos(data);
            // Old player rows are removed before new ones are added, so repeated updates do not
            // pile up rows.
            if (playerList1.childCount != 0)
            {
                int childrenCount = playerList1.childCount;
                for (int i = childrenCount - 1; i >= 0; i--)
                {
                    Destroy(playerList1.GetChild(i).gameObject);
                }
            }
            if (playerList2.childCount != 0)
            {
                int childrenCount = playerList2.childCount;
                for (int i = childrenCount - 1; i >= 0; i--)
                {
                    Destroy(playerList2.GetChild(i).gameObject);
                }
            }

            // teams must be non-null.
            for (int i = 0; i < data.teams.Length; ++i)
            {
                SetTeamData(data.teams[i], i);
            }
        }
    }

    public void SetTeamData(TeamsData data, int index)
    {
        this.teamList[index].teamName.SetText(data.name);

        // A team without players shows its win rate and streak; a team with players shows one row
        // per player instead.
        if (data.players == null || data.players.Length == 0)
        {
            this.teamList[index].winRate.SetText(data.winRate.ToString());
            this.teamList[index].winStreak.SetText(data.winStreak.ToString());
            if (data.winStreak < 0)
                this.teamList[index].winStreak.SetText(data.winStreak.ToString() + " LOSSES");
            else
                this.teamList[index].winStreak.SetText(data.winStreak.ToString() + " WINS");

            // teamDetails is shared by both teams, so the last team in the array decides whether
            // it is shown.
            this.teamDetails.SetActive(true);
        }
        else
        {
            for (int i = 0; i < data.players.Length; ++i)
            {
                // Quaternion.Euler(0, 0, 0) is the identity, so the row takes this object's
                // rotation; its position is reset after reparenting.
                GameObject instantiateBar = Instantiate(matchTabPrefab, new Vector3(2, 0, 0), this.transform.rotation * Quaternion.Euler(0, 0, 0));
                if (index == 0)
                {
                    instantiateBar.transform.parent = this.playerList1;
                }
                else
                {
                    instantiateBar.transform.parent = this.playerList2;
                }
                // Every row is placed at its list's local origin with unit scale.
                instantiateBar.transform.localPosition = Vector3.zero;
                instantiateBar.transform.localScale = Vector3.one;
                // The first text and the first URLImage in the prefab's hierarchy receive the
                // player's name and flag.
                instantiateBar.GetComponentInChildren<TextMeshProUGUI>().SetText(data.players[i].name);
                instantiateBar.GetComponentInChildren<URLImage>().SetImage(data.players[i].flagImage);
            }
            this.teamDetails.SetActive(false);
        }
    }

    public void SetLogos(EsportsMatchData data)
    {
        gameLogo.SetImage(data.gameLogoImage);
        backgroundImage.SetImage(data.matchupBackgroundImage);
        matchInfos.SetText(data.tournamentName);
    }

    /// <summary>
    /// Holds the text fields for one team slot; it is serialized so the slots can be set in the
    /// inspector.
    /// </summary>
    [Serializable]
    class teams
    {
        public TextMeshProUGUI teamName;
        public TextMeshProUGUI winRate;
        public TextMeshProUGUI winStreak;
    }
}
