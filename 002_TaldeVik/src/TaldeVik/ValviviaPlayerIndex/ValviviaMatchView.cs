/*
 * Turns a received Match into a sorted player list and team totals. Receive rebuilds the
 * PlayerInfo objects from the match's bios and its first snapshot, sorts them, then hands them to
 * the scroll list. On the first call the list is set up and the team names and power-index sums
 * are filled in. Later calls only refresh the list data, so names and totals keep their first
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

namespace TaldeVik.ValviviaPlayerIndex
{
    public class ValviviaMatchView : MonoBehaviour, TaldeVik.Customization.IReceiver<Match>
    {
        [SerializeField]
        private ScrollablePlayerInfoList _view;
        [SerializeField]
        private ScrollablePlayerInfo _listItem;
        [SerializeField]
        private Text _homeText;
        [SerializeField]
        private Text _awayText;
        [SerializeField]
        private Text _homeScore;
        [SerializeField]
        private Text _awayScore;

        private int _totalHomePowerIndex;
        private int _totalAwayPowerIndex;
        private bool _wasInitialized = false;

        private List<PlayerInfo> _playerList = new List<PlayerInfo>();
        private Dictionary<int, PlayerInfo> _playerDict = new Dictionary<int, PlayerInfo>();

        public void Receive(Match item)
        {
            CreatePlayerInfoFromMatch(item);
            _playerList.Sort();
            PopulateView(item);
        }

        private void CreatePlayerInfoFromMatch(Match match)
        {
            //Early out
            if (match == null || match.snapshots == null || match.snapshots.Length < 1 || match.snapshots[0].players == null)
                return;

            Dictionary<int, Player> playerBios = match.players;
            Dictionary<int, RealTimePlayerData> playerData = match.snapshots[0].players;

            if (_playerDict != null)
                _playerDict.Clear();
            if (_playerList != null)
                _playerList.Clear();

            foreach (int id in playerBios.Keys)
            {
                Player playerBio = playerBios.ContainsKey(id) ? playerBios[id] : new Player();
                // A player missing from the snapshot gets a power index of 0, so TotalPowerIndex
                // does not throw and the player sorts toward the end.
                RealTimePlayerData realTimeData = playerData.ContainsKey(id) ? playerData[id] : new RealTimePlayerData { index = new PowerIndex() };
                PlayerInfo info = new PlayerInfo(id, playerBio, realTimeData);
                _playerDict.Add(id, info);
                _playerList.Add(info);
            }
        }

        private void PopulateView(Match match)
        {
            if (!_wasInitialized)
            {
                // The list receives an array copy, so later clears of _playerList do not change
                // what it holds.
                _view.Init(_listItem, _playerList.ToArray());
                PopulateTeamData(match);
                _wasInitialized = true;
            }
            else
            {
                _view.RefreshDataSource(_playerList.ToArray());
            }
        }

        private void PopulateTeamData(Match match)
        {
            if (match == null)
                return;

            TextUtils.SetText(_homeText, match.teams.Home.name);
            TextUtils.SetText(_awayText, match.teams.Away.name);

            // Totals are summed from _playerList, so this has to run after
            // CreatePlayerInfoFromMatch has filled it.
            CalculateTotalScores();

            TextUtils.SetText(_homeScore, _totalHomePowerIndex.ToString());
            TextUtils.SetText(_awayScore, _totalAwayPowerIndex.ToString());
        }

        private void CalculateTotalScores()
        {
            _totalHomePowerIndex = 0;
            _totalAwayPowerIndex = 0;
            foreach (PlayerInfo info in _playerList)
            {
                // Any side other than "HOME" counts as away. For example, home players with 10 and
                // 5 and an away player with 7 give 15 against 7.
                if (info.PlayerBio.side.ToUpper() == "HOME")
                    _totalHomePowerIndex += info.TotalPowerIndex;
                else
                    _totalAwayPowerIndex += info.TotalPowerIndex;
            }
        }
    }
}
