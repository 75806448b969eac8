/*
 * Extends the football model with team location, division records and extra player fields; several
 * fields reuse base-class names and hide the inherited ones.
 */
using System;
using UnityEngine;

namespace SolveTor
{
    [Serializable]
    public class NFLFootballGameData : FootballGameData
    {
        /// <summary>
        /// Hides FootballGameData.teams, so code holding a FootballGameData reference reads the
        /// base field, not this one.
        /// </summary>
        public NFLFootballTeamElements teams;
    }

    #region Teams
    [Serializable]
    public class NFLFootballTeamElements
    {
        /// <summary>
        /// Unlike FootballTeamElements, this wrapper has no indexers.
        /// </summary>
        public NFLFootballTeam[] elements;
    }

    [Serializable]
    public class NFLFootballTeam : FootballTeam
    {
        public string location;
        /// <summary>
        /// teamStats and players hide the base FootballTeam fields of the same names in the same
        /// way.
        /// </summary>
        public NFLFootballTeamStats teamStats;
        public NFLFootballPlayerElements players;
    }

    [Serializable]
    public class NFLFootballTeamStats : FootballTeamStats
    {
        public int divisionWins;
        public int divisionLosses;
    }

    [Serializable]
    public class FootballDivision
    {
        public string id;
        public string name;
        public string conferenceID;
    }
    #endregion

    #region Players
    [Serializable]
    public class NFLFootballPlayerElements
    {
        public NFLFootballPlayer[] elements;
    }

    [Serializable]
    public class NFLFootballPlayer : FootballPlayer
    {
        public string school;
        public int age;
        public string salary;
        public int yearsExperience;
    }
    #endregion
}
