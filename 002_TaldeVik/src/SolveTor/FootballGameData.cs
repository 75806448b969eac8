/*
 * Serializable model of football game data: teams, conferences, platoons and positions each sit in
 * an Elements wrapper whose single elements array holds the items. Each wrapper offers three
 * accessors. A string indexer returns the first element with an exactly equal id, or null when
 * none matches. An int indexer throws on an out-of-range index. GetAllElements hands back the
 * array itself. Teams carry their own players wrapper and stats, and ids such as homeTeamID or
 * conferenceID are the values those string indexers take.
 */
using System;
using TaldeVik;
using UnityEngine;

namespace SolveTor
{
    [Serializable]
    public class FootballGameData : BaseGameData
    {
        public string homeTeamID;
        public string awayTeamID;

        public FootballPlatoonElements platoons;
        public FootballPositionElements positions;

        public FootballConferenceElements conferences;

        public FootballTeamElements teams;
    }

    [Serializable]
    public class FootballTeamElements
    {
        public FootballTeam[] elements;

        /// <summary>
        /// A linear Array.Find with ordinal ==, so this["abc"] skips an element with id "ABC"; a
        /// null elements array throws ArgumentNullException.
        /// </summary>
        public FootballTeam this[string id] { get { return Array.Find(elements, element => element.id == id); } }
        public FootballTeam this[int index] { get { return elements[index]; } }
        /// <summary>
        /// Returns the backing array, not a copy.
        /// </summary>
        public System.Collections.Generic.IEnumerable<FootballTeam> GetAllElements() { return elements; }
    }

    [Serializable]
    public class FootballTeam
    {
        public string id;
        public string teamName;
        /// <summary>
        /// Compared with FootballConference.id when resolved through the FootballConferenceElements
        /// string indexer.
        /// </summary>
        public string conferenceID;
        public string emblemURL;
        public string teamSelectionButtonURL;

        public string schoolName;

        public int rank; // overal rank in the NCAA FBS
        public int conferenceRank; //rank in the conference
        public FootballPlayersTabData playersTabData;
        public FootballTeamStats teamStats;
        public FootballPlayerElements players;
    }

    /// <summary>
    /// Integer win/loss counts per split sit beside float per-game averages and yardage totals;
    /// nothing here derives one value from another.
    /// </summary>
    [Serializable]
    public class FootballTeamStats
    {
        public int seasonWins;
        public int seasonLosses;
        public int homeWins;
        public int homeLosses;
        public int roadWins;
        public int roadLosses;
        public int conferenceWins;
        public int conferenceLosses;

        public float averagePointsScored;
        public float averagePointsAllowed;
        public float passYards;
        public float rushYards;
        public float opponentPassYards;
        public float opponentRushYards;
    }

    [Serializable]
    public class FootballConferenceElements
    {
        public FootballConference[] elements;

        public FootballConference this[string id] { get { return Array.Find(elements, element => element.id == id); } }
        public FootballConference this[int index] { get { return elements[index]; } }
        public System.Collections.Generic.IEnumerable<FootballConference> GetAllElements() { return elements; }
    }

    [Serializable]
    public class FootballConference
    {
        public string id;
        public string name;
        public int rankingStandingImageHeight;

        public string rankingButtonURL;
        public string rankingButtonURLSelected;
        public string rankingStandingsURL;
    }

    [Serializable]
    public class FootballPlayersTabData
    {
        public string teamLogoURL;
        public string highlighterImageURL;

        //player tab
        public string backgroundURL;
        public string teamSelectionButtonURL;
        public string teamSelectionButtonSelectedURL;
    }

    [Serializable]
    public class FootballPlatoonElements
    {
        public FootballPlatoon[] elements;

        public FootballPlatoon this[string id] { get { return Array.Find(elements, element => element.id == id); } }
        public FootballPlatoon this[int index] { get { return elements[index]; } }
        public System.Collections.Generic.IEnumerable<FootballPlatoon> GetAllElements() { return elements; }
    }

    [Serializable]
    public class FootballPlatoon
    {
        /// <summary>
        /// Fixed strings for the two platoons; nothing in this file compares them against
        /// FootballPlatoon.id or name.
        /// </summary>
        public const string offensePlatoon = "Offense";
        public const string defensePlatoon = "Defense";

        public string id;
        public string name;
    }

    [Serializable]
    public class FootballPositionElements
    {
        public FootballPosition[] elements;

        public FootballPosition this[string id] { get { return Array.Find(elements, element => element.id == id); } }
        public FootballPosition this[int index] { get { return elements[index]; } }
        public System.Collections.Generic.IEnumerable<FootballPosition> GetAllElements() { return elements; }
    }

    [Serializable]
    public class FootballPosition
    {
        public string id;
        public string abbreviation;
        public string name;
        /// <summary>
        /// The key to pass to the FootballPlatoonElements string indexer.
        /// </summary>
        public string platoonId;
    }

    [Serializable]
    public class FootballPlayerElements
    {
        public FootballPlayer[] elements;

        public FootballPlayer this[string id] { get { return Array.Find(elements, element => element.id == id); } }
        public FootballPlayer this[int index] { get { return elements[index]; } }
        public System.Collections.Generic.IEnumerable<FootballPlayer> GetAllElements() { return elements; }
    }

    [Serializable]
    public class FootballPlayer
    {
        public string id;

        /// <summary>
        /// A player can hold several positions; each entry is looked up as a FootballPosition id.
        /// </summary>
        public string[] positionIDs;

        public string firstName;
        public string lastName;

        /// <summary>
        /// Kept as strings, so no unit conversion or numeric check happens here.
        /// </summary>
        public string weight;
        public string height;
        public string number;

        public string hometown;
        public string photoURL;

        public string fullDescription;
        public string classYear;
    }
}
