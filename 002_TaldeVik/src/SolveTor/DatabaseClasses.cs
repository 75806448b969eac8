/*
 * Serializable classes, used with Newtonsoft.Json and Unity, describe per-sport data in two kinds
 * of database. Static game databases are GameDatabase subclasses addressed by databaseID. Live
 * databases are GameLiveDatabase subclasses that hold a score and collections of events. Each
 * keyed collection pairs a DynamicDatabaseDictionaryElement subclass, which maps elementID onto
 * one of its own fields, with a nested Dictionary class typed to that element. Most members are
 * plain fields. The logic lies in the elementID conversions and in F1CarPositions, which turns a
 * packed string into a list of positions when asked.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using TaldeVik;
using TaldeVik.Security;

namespace SolveTor
{
    #region Database

    [Serializable]
    public abstract class Database : DynamicDatabaseElement
    {
        /// <summary>
        /// Each concrete database returns a fixed string here, and EstablishAddress copies it into
        /// address.
        /// </summary>
        public abstract string databaseID { get; }

        protected override void EstablishAddress()
        {
            // The address is the databaseID itself, so every instance of one database class
            // resolves to the same address.
            address = databaseID;
            // GetType returns the runtime subclass, and ToString gives its namespace-qualified
            // name, for example SolveTor.F1GameDatabase.
            type = this.GetType().ToString();
        }
    }

    #endregion


    #region BasketballGameDatabase

    [Serializable]
    public class BasketballGameDatabase : GameDatabase
    {
        public BasketballGameData game;
        
        public BasketballTeam.Dictionary teams;

        /// <summary>
        /// Returns the same object as game, exposing the sport-specific data through the common
        /// base type.
        /// </summary>
        public override BaseGameData baseGameData { get { return game; } }

        public override string databaseID
        {
            get { return "BasketballGame"; }
        }
    }

    [Serializable]
    public class BasketballGameData : BaseGameData
    {
        public string leagueName;
        public string venueName;
        public string refereeName;
        public string homeTeamID;
        public string awayTeamID;
        
        public SoccerTeam.Dictionary teams;
    }

    [Serializable]
    public class BasketballTeam : DynamicDatabaseDictionaryElement
    {
        public string teamID;
        public TeamReference side;
        public string name;

        public override string elementID
        {
            get { return side.ToString(); }
            // Enum.Parse is case-sensitive here. It throws ArgumentException for text that names
            // no TeamReference member and ArgumentNullException for null, so keys read back must
            // match member names exactly.
            set { side = (TeamReference)Enum.Parse(typeof(TeamReference), value); }
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<BasketballTeam> { }
    }

    #endregion

    #region BasketballLiveDatabase

    [Serializable]
    public class GameLiveDatabaseBasketball : GameLiveDatabase
    {
        /// <summary>
        /// Teams are keyed by their ID, and each LiveTeam holds its own players keyed by player ID.
        /// </summary>
        public LiveTeam.Dictionary teams;
    }

    [Serializable]
    public class LiveTeam : DynamicDatabaseDictionaryElement
    {
        public string ID;
        public int fouls;
        public int timeouts;

        public LivePlayer.Dictionary players;

        public override string elementID
        {
            get { return ID; }
            set { ID = value; }
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<LiveTeam> { };
    }

    [Serializable]
    public class LivePlayer : DynamicDatabaseDictionaryElement
    {
        public string ID;
        public string name;
        public int fouls;

        public override string elementID
        {
            get { return ID; }
            set { ID = value; }
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<LivePlayer> { };
    }

    #endregion

    #region F1GameDatabase

    [Serializable]
    public class F1GameDatabase : GameDatabase
    {
        /// <summary>
        /// Being a const, the id can be read without an instance, and Newtonsoft does not write it
        /// as a field.
        /// </summary>
        public const string DatabaseID = "F1Game";
        
        public F1GameData game;

        public override BaseGameData baseGameData { get { return game; } }

        public override string databaseID
        {
            get { return DatabaseID; }
        }
    }

    [Serializable]
    public class F1GameData : BaseGameData
    {
        [Space]
        [Header("F1-specific data")]
        public string venueName;
        public string maxLaps;

        public F1DriversTabData driversTabData;
        public F1RaceTabData raceTabData;
    }
    
    [Serializable]
    public class F1DriversTabData
    {
        public string selectedRowURL;
        public string backgroundURL;
        public F1DriverData.Dictionary driverData;
    }

    [Serializable]
    public class F1DriverData : DynamicDatabaseDictionaryElement
    {
        public string firstName;
        public string lastName;
        public string driverID;
        public string team;
        public string number;
        public string podiums;
        public string points;
        public string highestFinish;
        public string highestGrid;
        public string country;
        public string countryCode;
        public string flagURL;
        public string photoURL;
        public string nameTagURL;

        public override string elementID
        {
            // Drivers are keyed by racing number, not by driverID, so two entries with the same
            // number share one key.
            get => number;
            set => number = value;
        }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<F1DriverData> { }
    }
    
    [Serializable]
    public class F1RaceTabData
    {
        public F1TeamColors.Dictionary teamColorImages;
    }

    [Serializable]
    public class F1TeamColors : DynamicDatabaseDictionaryElement
    {
        public string teamName;
        public string imageURL;
        public Color color;

        public override string elementID
        {
            // Colors are keyed by team name, which is also the text a driver's team field holds.
            get => teamName;
            set => teamName = value;
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<F1TeamColors> { }
    }

    #endregion

    #region F1LiveDatabase

    [Serializable]
    public class GameLiveDatabaseF1 : GameLiveDatabase
    {
        /// <summary>
        /// The initializers give a new instance non-null containers.
        /// </summary>
        public F1DriverTimings driverTimings = new F1DriverTimings();
        public F1LapData lapData = new F1LapData();
        public F1CarPositions.Dictionary carPositionsMap = new F1CarPositions.Dictionary();
    }

    [Serializable]
    public class F1DriverTimings : DynamicDatabaseElement
    {
        /// <summary>
        /// An ordered list rather than a keyed dictionary, so entries keep the order they are given
        /// in.
        /// </summary>
        public List<F1DriverTimingData> driverTimingsList;
    }

    [Serializable]
    public class F1DriverTimingData
    {
        public string racePosition;
        public string broadcastName;
        public string fullName;
        public string driverId;
        public string racingNumber;
        public string gapToLeader;
        public bool pitting;
    }

    [Serializable]
    public class F1LapData : DynamicDatabaseElement
    {
        public string currentRaceLap;
        public string totalRaceLaps;
        public string raceLapsRemaining;
    }

    [Serializable]
    public class F1CarPositions : DynamicDatabaseDictionaryElement
    {
        /// <summary>
        /// A static counter shared by all instances. An entry takes a new key from it on the first
        /// read of elementID and keeps that key afterwards.
        /// </summary>
        private static int Id = 0;

        /// <summary>
        /// Private and unmarked, so neither Unity nor Newtonsoft's default settings serialize it.
        /// The key reaches storage only through elementID.
        /// </summary>
        private string elementKey;
        
        public string positionListString;

        /// <summary>
        /// Holds the parsed result. It is private, so only positionListString is serialized.
        /// </summary>
        private List<F1CarPositionData> positionList = new List<F1CarPositionData>();

        public override string elementID
        {
            // With Id at 5, the first read on a new entry stores "5" and advances Id to 6. A later
            // set replaces the key, and the counter is not touched again for that entry.
            get { return elementKey ?? (elementKey = (Id++).ToString()); }
            set { elementKey = value; }
        }
        
        public List<F1CarPositionData> GetPositionList()
        {
            // Parsing happens only while the list is empty, so later calls return the same list
            // even if positionListString has changed. A string that yields no complete triple
            // leaves the list empty, and it is parsed again on the next call.
            if (positionList.Count == 0 && !string.IsNullOrEmpty(positionListString))
            {
                // Both '_' and '|' separate tokens, which are read in triples of racing number, x
                // and y. For example, "44_120|35_7_300|-12" gives {44,120,35} and {7,300,-12}.
                // Adjacent separators produce an empty token that still takes a slot.
                string[] values = positionListString.Split(separators);

                F1CarPositionData currentData = null;
                for (int i = 0; i < values.Length; i++)
                {
                    string value = values[i];

                    switch (i % 3)
                    {
                        case 0:
                            currentData = new F1CarPositionData()
                                          {
                                              racingNumber = value, 
                                          };
                            break;
                        case 1:
                            // TryParse writes 0 when the token is not an integer, so a bad
                            // coordinate becomes 0 rather than an error.
                            int.TryParse(value, out currentData.x);
                            break;
                        case 2:
                            int.TryParse(value, out currentData.y);
                            // An entry is added only when its y token is reached, so a trailing
                            // remainder of one or two tokens is dropped.
                            positionList.Add(currentData);
                            break;
                    }
                }
            }

            return positionList;
        }

        private static char[] separators = { '_', '|' };

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<F1CarPositions> { }
    }

    [Serializable]
    public class F1CarPositionData
    {
        public int x;
        public int y;
        public string racingNumber;
    }
    
    #endregion

    #region FootballGameDatabase

    [Serializable]
    public class FootballGameDatabase : GameDatabase
    {
        public FootballGameData game;

        public override BaseGameData baseGameData { get { return game; } }

        public override string databaseID
        {
            get { return "FootballGame"; }
        }
    }

    #endregion
    
    #region FootballLiveDatabase

    [Serializable]
    public class GameLiveDatabaseFootball : GameLiveDatabase
    {
        
    }

    #endregion

    #region GameDatabase

    [Serializable]
    public abstract class GameDatabase : Database
    {
        public GamePOV.Dictionary povs;
        public AccountTokens accountTokens;
        
        /// <summary>
        /// JsonIgnore keeps Newtonsoft from writing this property, which would otherwise duplicate
        /// the subclass's game field.
        /// </summary>
        [JsonIgnore]
        public abstract BaseGameData baseGameData { get; }
    }
    
    
    [Serializable]
    public class TabMenuParams : DynamicDatabaseElement
    {
        /// <summary>
        /// Tabs are keyed by their id field.
        /// </summary>
        public TabMenuTabParams.Dictionary tabs;

        public string rankingURL;
    }
    
    [Serializable]
    public class TabMenuTabParams : DynamicDatabaseDictionaryElement
    {
        public string id;
        public string name;

        public override string elementID
        {
            get => id;
            set => id = value;
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<TabMenuTabParams> { }
    }
    
    [Serializable]
    public class GameLiveDatabase : DynamicDatabaseElement
    {
        /// <summary>
        /// The home and away score shared by every sport's live database.
        /// </summary>
        public LiveScore score;
    }
    
    [Serializable]
    public class LiveScore : DynamicDatabaseElement
    {
        public int home;
        public int away;
    }

    #endregion
    
    #region MainMenuDatabase

    [Serializable]
    public class MainMenuDatabase : Database
    {
        /// <summary>
        /// CurrentVersion is a const, so it comes with the build, while minVersion and
        /// minAuthVersion come from the stored data.
        /// </summary>
        public const int CurrentVersion = 3;

        public string replaysURL;
        public int minVersion;
        public int minAuthVersion;
        public MainMenuGame.Dictionary mainMenuGames;
        public ApplicationSettings applicationSettings;

        /// <summary>
        /// Each Tutorial carries an order field, but nothing here sorts the list by it.
        /// </summary>
        public List<Tutorial> tutorials;

        public string replays360URL;

        public override string databaseID
        {
            get { return "MainMenu"; }
        }
    }

    [Serializable]
    public class MainMenuGameCard
    {
        public string leagueName;
        public string homeTeamName;
        public string awayTeamName;
        public string homeTeamAbbreviation;
        public string awayTeamAbbreviation;
        public string sportName;
        /// <summary>
        /// The card's three gradient colors are stored as strings, each with its own float alpha.
        /// </summary>
        public float color_top_alpha;
        public float color_middle_alpha;
        public float color_bottom_alpha;
        public float anim_speed;
        public string color_top;
        public string color_middle;
        public string color_bottom;
        public string buttons_color;
        public string startsAt;
        public bool isSpecial;
        public string imageURL;
    }
    
    [Serializable]
    public class Tutorial
    {
        public int order;
        public String imageURL;
        public String text;
    }

    #endregion

    #region ElbetiaGameDatabase

    [Serializable]
    public class ElbetiaGameDatabase : GameDatabase
    {
        public const string DatabaseID = "ElbetiaGame";
        
        public ElbetiaGameData game;

        public override BaseGameData baseGameData { get { return game; } }

        public override string databaseID
        {
            get { return DatabaseID; }
        }
    }

    [Serializable]
    public class ElbetiaGameData : BaseGameData
    {
        [Space]
        [Header("Elbetia-specific data")]
        public string competitionName;
        public string sponsorName;
        public string venueName;
        public string maxLaps;

        public ElbetiaDriversTabData driversTabData;
    }
    
    [Serializable]
    public class ElbetiaDriversTabData
    {
        public string selectedRowURL;
        public string backgroundURL;
        /// <summary>
        /// A plain array rather than a keyed dictionary, unlike the F1 driver data.
        /// </summary>
        public ElbetiaDriverData[] driverData;
    }

    [Serializable]
    public class ElbetiaDriverData
    {
        public string firstName;
        public string lastName;
        public string team;
        public string number;
        public string position;
        public string age;
        public string make;
        public string sponsor;
        public string hometown;
        public string photoURL;
    }

    #endregion

    #region ElbetiaLiveDatabase

    [Serializable]
    public class GameLiveDatabaseElbetia : GameLiveDatabase
    {
        /// <summary>
        /// The initializers give a new instance non-null collections.
        /// </summary>
        public ElbetiaTop3Positions.Dictionary top3Positions = new ElbetiaTop3Positions.Dictionary();
        public ElbetiaCompletedLaps.Dictionary laps = new ElbetiaCompletedLaps.Dictionary();
        public ElbetiaStartRace.Dictionary raceStart = new ElbetiaStartRace.Dictionary();
        public ElbetiaFlags.Dictionary flags = new ElbetiaFlags.Dictionary();
    }

    [Serializable]
    public class ElbetiaTop3Positions : DynamicDatabaseDictionaryElement
    {
        public string id;
        /// <summary>
        /// String.Empty defaults mean a new entry's position texts are never null.
        /// </summary>
        public string pos1Data = String.Empty;
        public string pos2Data = String.Empty;
        public string pos3Data = String.Empty;

        public override string elementID
        {
            get => id; 
            set => id = value;
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<ElbetiaTop3Positions> { };
    }

    [Serializable]
    public class ElbetiaCompletedLaps : DynamicDatabaseDictionaryElement
    {
        public string numLaps;

        public override string elementID
        {
            // The lap count is its own key, so setting elementID overwrites numLaps.
            get => numLaps; 
            set => numLaps = value;
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<ElbetiaCompletedLaps> { };
    }

    [Serializable]
    public class ElbetiaFlags : DynamicDatabaseDictionaryElement
    {
        public string flag;

        public override string elementID
        {
            // Each flag value is its own key, so one entry exists per distinct flag.
            get => flag;
            set => flag = value;
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<ElbetiaFlags> { };
    }

    [Serializable]
    public class ElbetiaStartRace : DynamicDatabaseDictionaryElement
    {
        public Int64 startTimestamp;

        public override string elementID
        {
            get => startTimestamp.ToString(); 
            // Convert.ToInt64 returns 0 for null and throws FormatException for non-numeric text
            // or OverflowException for values outside the Int64 range. The getter writes the
            // decimal text of startTimestamp back out.
            set => startTimestamp = Convert.ToInt64(value);
        }
        
        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<ElbetiaStartRace> { };
    }

    #endregion

    #region SoccerGameDatabase

    [Serializable]
    public class SoccerGameDatabase : GameDatabase
    {
        public SoccerGameData game;

        public override BaseGameData baseGameData { get { return game; } }

        public override string databaseID
        {
            get { return "SoccerGame"; }
        }
    }

    #endregion

    #region SoccerLiveDatabase

    [Serializable]
    public class GameLiveDatabaseSoccer : GameLiveDatabase
    {
        /// <summary>
        /// One keyed dictionary per event kind, each typed to its own event subclass.
        /// </summary>
        public SoccerGoal.Dictionary goals = new SoccerGoal.Dictionary();
        public SoccerPass.Dictionary passes = new SoccerPass.Dictionary();
        public SoccerFoul.Dictionary fouls = new SoccerFoul.Dictionary();
        public SoccerMiss.Dictionary misses = new SoccerMiss.Dictionary();
        public SoccerSave.Dictionary saves = new SoccerSave.Dictionary();
    }

    [Serializable]
    public class SoccerEventBase : DynamicDatabaseDictionaryElement
    {
        public string id;
        public string eventID;
        public int minute;
        public int second;
        public GamePeriod period;
        public TeamReference team;

        public string playerID;
        public string taldevikPlayerID;

        public JSONVector2 location;
        /// <summary>
        /// Every event carries both teams' counters as flat fields, alongside its own timing and
        /// location.
        /// </summary>
        public float score_home_possessionPercent;
        public int score_home_completedPasses;
        public int score_home_goals;
        public int score_home_shots;
        public int score_home_saves;
        public int score_home_corners;
        public int score_home_fouls;

        public float score_away_possessionPercent;
        public int score_away_completedPasses;
        public int score_away_goals;
        public int score_away_shots;
        public int score_away_saves;
        public int score_away_corners;
        public int score_away_fouls;

        /// <summary>
        /// Events are keyed by id, not by eventID.
        /// </summary>
        public override string elementID
        {
            get { return id; }
            set { id = value; }
        }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<SoccerEventBase> { };
        
        public enum GamePeriod
        {
            firstHalf,
            secondHalf,
            firstHalfExtraTime,
            secondHalfExtraTime,
            penaltyShootOut
        }
    }
    
    [Serializable]
    public class SoccerFoul : SoccerEventBase
    {
        public FoulType foulType;

        [Serializable]
        public new class Dictionary : DynamicDatabaseDictionary<SoccerFoul> { };

        public enum FoulType
        {
            noCard,
            yellowCard,
            redCard
        }
    }
    
    [Serializable]
    public class SoccerPass : SoccerEventBase
    {
        public PassOutcome outcome;
        public JSONVector2 endLocation;
        public bool goalAssist;
        public PassType passType;

        [Serializable]
        public new class Dictionary : DynamicDatabaseDictionary<SoccerPass> { };
        public enum PassOutcome
        {
            succeeded,
            failed
        }
        public enum PassType
        {
            regular,
            corner
        }
    }
    
    [Serializable]
    public class SoccerGoal : SoccerEventBase
    {
        public JSONVector2 goalLocation;

        [Serializable]
        public new class Dictionary : DynamicDatabaseDictionary<SoccerGoal> { };
    }
    
    [Serializable]
    public class SoccerMiss : SoccerEventBase
    {
        public JSONVector2 missLocation;

        [Serializable]
        public new class Dictionary : DynamicDatabaseDictionary<SoccerMiss> { };
    }
    
    [Serializable]
    public class SoccerSave : SoccerEventBase
    {
        public JSONVector2 shotLocation;
        public bool goalkeeperSave;
        public string shootingPlayerID;

        [Serializable]
        public new class Dictionary : DynamicDatabaseDictionary<SoccerSave> { };
    }

    #endregion

    #region TennisGameDatabase

    [Serializable]
    public class TennisGameDatabase : GameDatabase
    {
        public TennisGameData game;

        public override BaseGameData baseGameData { get { return game; } }

        public override string databaseID
        {
            get { return "TennisGame"; }
        }
    }

    #endregion

    #region GameLiveDatabase

    [Serializable]
    public class GameLiveDatabaseTennis : GameLiveDatabase
    {
        public TennisLiveScore.Dictionary tennisScore = new TennisLiveScore.Dictionary();
        public TennisAggregateData.Dictionary aggregates = new TennisAggregateData.Dictionary();
    }

    #endregion

    #region GameLiveDatabase

    [Serializable]
    public class TennisLiveDataClasses : GameLiveDatabase
    {
        
    }

    #endregion

    [Serializable]
    public class TennisEventBase : DynamicDatabaseDictionaryElement
    {
        public string id;
        public string eventID;
        public int minute;
        public int second;
        public string playerID;

        /// <summary>
        /// Tennis events are keyed by id, not by eventID.
        /// </summary>
        public override string elementID
        {
            get { return id; }
            set { id = value; }
        }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<TennisEventBase> { };
    }
    
    [Serializable]
    public class TennisLiveScore : DynamicDatabaseDictionaryElement
    {
        public string side;
        public bool serve;
        /// <summary>
        /// String.Empty defaults mean the game and set texts of a new entry are never null.
        /// </summary>
        public string game = String.Empty;
        
        public string set1 = String.Empty;
        public string set2 = String.Empty;
        public string set3 = String.Empty;
        
        public string set1TB = String.Empty;
        public string set2TB = String.Empty;
        public string set3TB = String.Empty;
        
        public override string elementID
        {
            // Scores are keyed by side, so each side has exactly one entry.
            get { return side; }
            set { side = value; }
        }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<TennisLiveScore> { };
    }
    
    [Serializable]
    public class TennisSet : DynamicDatabaseDictionaryElement
    {
        public string id;
        public int score;
        public int tiebreaker;

        public override string elementID
        {
            get { return id; }
            set { id = value; }
        }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<TennisSet> { };
    }
    
    [Serializable]
    public class TennisAggregateData : DynamicDatabaseDictionaryElement
    {
        public string side;
        public int aces;
        public int doubleFault;
        public int firstServe;
        public int firstServePointsWon;
        public int secondServePointsWon;
        /// <summary>
        /// Break points are kept as a numerator and denominator pair: values of 2 and 5 mean 2 won
        /// out of 5.
        /// </summary>
        public int breakPointsWonNum;
        public int breakPointsWonDenom;

        public override string elementID
        {
            // Aggregates are keyed by side, the same key TennisLiveScore uses, so one side's score
            // and statistics share a key.
            get { return side; }
            set { side = value; }
        }

        [Serializable]
        public class Dictionary : DynamicDatabaseDictionary<TennisAggregateData> { };
    }
}
