/*
 * Defines serializable shapes for match data: teams, player bios keyed by player id, and snapshots
 * that hold live per-player power indexes under the same ids. PlayerInfo joins one bio with its
 * live data under a single id and gives the display order used when a list of them is sorted.
 */
using System;
using System.Collections.Generic;

namespace TaldeVik.ValviviaPlayerIndex
{
    [Serializable]
    public class ValviviaData
    {
        public Match match;
    }

    [Serializable]
    public class Match
    {
        public Teams teams;
        public Snapshot[] snapshots;
        /// <summary>
        /// The keys are player ids and match the keys of each snapshot's players dictionary.
        /// </summary>
        public Dictionary<int, Player> players = new Dictionary<int, Player>();
    }

    [Serializable]
    public class Player
    {
        public string side;
        public int team;
        public string firstname;
        public string lastname;
        public string position;
        public int number;
    }

    [Serializable]
    public class PowerIndex
    {
        public int total;
    }

    [Serializable]
    public class RealTimePlayerData
    {
        public PowerIndex index;
    }

    [Serializable]
    public class Snapshot
    {
        public Dictionary<int, RealTimePlayerData> players;
        public int score_home;
        public int score_away;
    }

    [Serializable]
    public class Team
    {
        public int id;
        public string name;
    }

    [Serializable]
    public class Teams
    {
        public Team Home;
        public Team Away;
    }

    /// <summary>
    /// Pairs a static player bio with live data. The bio and id are fixed at construction, and only
    /// the live part can be replaced.
    /// </summary>
    public class PlayerInfo : IComparable<PlayerInfo>
    {
        Player _playerBio;
        RealTimePlayerData _realTimePlayerData;
        int _id;

        public PlayerInfo(int id, Player playerBio, RealTimePlayerData realTimePlayerData)
        {
            _id = id;
            _playerBio = playerBio;
            _realTimePlayerData = realTimePlayerData;
        }

        public int ID
        {
            get { return _id; }
        }

        public Player PlayerBio
        {
            get
            {
                return _playerBio;
            }
        }

        public RealTimePlayerData RealTimePlayerData
        {
            get
            {
                return _realTimePlayerData;
            }
        }

        public string FullName
        {
            get
            {
                // A null name part is joined as empty, so a missing last name gives "Ann " with a
                // trailing space.
                return _playerBio.firstname + " " + _playerBio.lastname;
            }
        }

        public int TotalPowerIndex
        {
            get
            {
                // This throws when the live data has no index.
                return _realTimePlayerData.index.total;
            }
        }

        public void RefreshRealTimeData(RealTimePlayerData data)
        {
            // Replaces only the live data; the bio and id stay the same.
            _realTimePlayerData = data;
        }

        /// <summary>
        /// Higher totals come first, and ties sort by first name in ascending order. For example,
        /// totals 30 and 12 put 30 first; two players on 12 named "Ann" and "Bo" list Ann first.
        /// </summary>
        public int CompareTo(PlayerInfo other)
        {
            if (this.RealTimePlayerData.index.total == other.RealTimePlayerData.index.total)
                return this.PlayerBio.firstname.CompareTo(other.PlayerBio.firstname);
            else
                return other.TotalPowerIndex.CompareTo(this.TotalPowerIndex);
        }
    }
}
