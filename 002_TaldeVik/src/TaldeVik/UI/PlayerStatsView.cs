/*
 * Shows the box score for one of the two teams in a live stats snapshot, split into starter and
 * bench lists with a totals row for each. Receive keeps the whole snapshot and refreshes only the
 * selected team. The home and away buttons clear the lists and rebuild them from the last
 * snapshot. Player rows come from a PlayerStatLinePool and are kept in two dictionaries keyed by
 * player id, so later snapshots update existing rows in place and only new ids rent new rows.
 * Clear returns every row to the pool.
 */
using System.Collections.Generic;
using TaldeVik.Utils;
using SolveTor.BrilaRenBasketballStatsAPI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
    public class PlayerStatsView : MonoBehaviour, IPlayerStatsReceiver
    {
        private const string ClearValue = "-";

        private enum Team
        {
            Home,
            Away
        }

        [SerializeField]
        private Core.URLImage homeTeamLogo;
        [SerializeField]
        private Core.URLImage awayTeamLogo;
        [SerializeField]
        private TextMeshProUGUI homeTeamName;
        [SerializeField]
        private TextMeshProUGUI awayTeamName;

        [SerializeField]
        private Button homeTeamButton;
        [SerializeField]
        private Button awayTeamButton;
        
        [SerializeField]
        private PlayerStatLineView playerStatLineTemplate;
        [SerializeField]
        private Transform starterPlayerListContainer;
        [SerializeField]
        private Transform benchPlayerListContainer;
        [SerializeField]
        private TotalStatLineView starterTotalStatLineDisplay;
        [SerializeField]
        private TotalStatLineView benchTotalStatLineDisplay;

        /// <summary>
        /// Holds one row per player id in the starter list; rows stay until ClearStatsDisplay
        /// returns them, even if their id drops out of later snapshots.
        /// </summary>
        private readonly Dictionary<string, PlayerStatLineViewBase> starterList = new Dictionary<string, PlayerStatLineViewBase>();
        private readonly Dictionary<string, PlayerStatLineViewBase> benchList = new Dictionary<string, PlayerStatLineViewBase>();
        private PlayerStatLinePool statLinePool;
        /// <summary>
        /// Latest snapshot, kept so that switching teams can redraw without waiting for the next
        /// download.
        /// </summary>
        private BrileVexGameLiveStatsDataClass lastReceivedData;
        private Team selectedTeam = Team.Home;

        private void Start()
        {
            // Pooled rows sit under this object's parent until they are rented into a list
            // container.
            statLinePool = new PlayerStatLinePool(playerStatLineTemplate, transform.parent);
            // Preloads rows ahead of first use; the returned observable does nothing until it is
            // subscribed.
            statLinePool.PreloadAsync(10, 15).Subscribe();
            
            awayTeamButton.onClick.AddListener(SelectAwayTeam);
            homeTeamButton.onClick.AddListener(SelectHomeTeam);

            // Invoking the button runs SelectHomeTeam, so home is highlighted at start; with no
            // data yet it only logs a warning.
            homeTeamButton.onClick.Invoke();
        }

        public void Receive(BrileVexGameLiveStatsDataClass data)
        {
            lastReceivedData = data;

            homeTeamLogo.SetImage(data.Home.Images.TeamsTabLogo);
            awayTeamLogo.SetImage(data.Away.Images.TeamsTabLogo);

            homeTeamName.text = data.Home.Team.abbreviation;
            awayTeamName.text = data.Away.Team.abbreviation;

            var teamStats = selectedTeam == Team.Home ? data.Home : data.Away;
            RefreshDisplayData(teamStats);
        }

        public void Clear()
        {
            homeTeamName.text = ClearValue;
            awayTeamName.text = ClearValue;
            homeTeamLogo.SetToDefaultImage();
            awayTeamLogo.SetToDefaultImage();
            ClearStatsDisplay();
        }

        private void ClearStatsDisplay()
        {
            // Stops coroutines started on this component before the rows are returned.
            StopAllCoroutines();
            starterTotalStatLineDisplay.ClearLine();
            benchTotalStatLineDisplay.ClearLine();
            ClearContainer(statLinePool, starterList);
            ClearContainer(statLinePool, benchList);
        }
        
        private void ClearContainer(PlayerStatLinePool pool, IDictionary<string, PlayerStatLineViewBase> dictionary)
        {
            foreach (var line in dictionary.Values)
            {
                pool.Return(line);
            }

            dictionary.Clear();
        }


        /// <summary>
        /// Fills both lists and both totals rows. The totals background continues the alternating
        /// pattern: with 5 starters, rows 0, 2 and 4 are shaded, and the totals row in position 5
        /// is not, since 5 % 2 is 1.
        /// </summary>
        private void RefreshDisplayData(BrileVexGameTeamCombinedStats teamStats)
        {
            PopulatePlayerStatList(statLinePool, teamStats, teamStats.Starters.Scores, starterList, starterPlayerListContainer);
            PopulatePlayerStatList(statLinePool, teamStats, teamStats.Bench.Scores, benchList, benchPlayerListContainer);
            starterTotalStatLineDisplay.Receive(teamStats.Starters.Totals);
            benchTotalStatLineDisplay.Receive(teamStats.Bench.Totals);
            
            starterTotalStatLineDisplay.SetBackground(teamStats.Starters.Scores.Length % 2 == 0);
            benchTotalStatLineDisplay.SetBackground(teamStats.Bench.Scores.Length % 2 == 0);
        }

        private static void PopulatePlayerStatList(PlayerStatLinePool pool, BrileVexGameTeamCombinedStats combinedStats, BrileVexGamePlayerBoxscore[] scores, IDictionary<string, PlayerStatLineViewBase> dictionary, Transform transformContainer)
        {
            for (int i = 0; i < scores.Length; i++)
            {
                var player = scores[i];
                if (player == null)
                {
                    Debug.LogError("No player data, this is a serious bug.");
                    continue;
                }

                PlayerStatLineViewBase line = null;

                // A new row is rented only for an unseen id. It is named after the id, reset to
                // the container's origin with unit scale, and shaded on even indexes. An existing
                // row keeps its shading even if its index changes.
                if (!dictionary.TryGetValue(player.Id, out line))
                {
                    line = pool.Rent();
                    line.gameObject.name = player.Id;
                    line.transform.SetParent(transformContainer, false);
                    line.transform.localPosition = Vector3.zero;
                    line.transform.localRotation = Quaternion.identity;
                    line.transform.localScale = Vector3.one;
                    line.SetBackground(i % 2 == 0);
                    dictionary.Add(player.Id, line);
                }

                if (line == null)
                {
                    Debug.LogError("Line couldn't be spawner, this is a serious bug.");
                    continue;
                }

                // The player record comes from the combined team stats by id, and the numbers come
                // from the box score entry.
                line.Receive(combinedStats.GetPlayer(player.Id));
                line.Receive(player);
            }
        }

        /// <summary>
        /// Switching first clears all rows, so the selected team's lists are rebuilt from scratch;
        /// the selected team name turns black and the other turns white.
        /// </summary>
        private void SelectHomeTeam()
        {
            ClearStatsDisplay();
            selectedTeam = Team.Home;
            homeTeamName.color = Color.black;
            awayTeamName.color = Color.white;
            
            if (lastReceivedData != null)
            {
                RefreshDisplayData(lastReceivedData.Home);
            }
            else
            {
                Debug.LogWarning("There is no data yet");
            }
        }

        private void SelectAwayTeam()
        {
            ClearStatsDisplay();
            selectedTeam = Team.Away;
            homeTeamName.color = Color.white;
            awayTeamName.color = Color.black;

            if (lastReceivedData != null)
            {
                RefreshDisplayData(lastReceivedData.Away);
            }
            else
            {
                Debug.LogWarning("There is no data yet.");
            }
        }
    }
}
