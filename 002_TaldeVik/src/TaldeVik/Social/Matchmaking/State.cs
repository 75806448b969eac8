/*
 * Holds the matchmaking state of the current room and the parameters used to find it, stored as a
 * Photon Hashtable. ContentMatchmaking fills that table with the content ID and room type under
 * short keys. State.GetContentId reads the content ID back and returns null when the parameters or
 * the key are absent.
 */
using ExitGames.Client.Photon;

namespace TaldeVik.Social.Matchmaking
{
    public class RoomProperty
    {
        public const string GAME_ID = "GAME";
        public const string ROOM_TYPE = "RT";
    }

    public class State
    {
        /// <summary>
        /// A fresh state is outside any room and has empty parameters, so GetContentId returns
        /// null.
        /// </summary>
        public State()
        {
            InRoom = false;
            RoomId = null;
            PlayerCount = 0;
            RoomType = global::RoomType.None;
            MatchmakingParams = new EmptyMatchmakingParams();
        }

        public bool InRoom { get; set; }

        public string RoomId { get; set; }

        public int PlayerCount { get; set; }

        public RoomType RoomType { get; set; }

        public IMatchmakingParams MatchmakingParams { get; set; }

        /// Game id is the id of the Unity Asset Bundle
        public string GetContentId()
        {
            if (MatchmakingParams == null)
            {
                return null;
            }

            if(MatchmakingParams.Hashtable.ContainsKey(RoomProperty.GAME_ID))
            {
                return MatchmakingParams.Hashtable[RoomProperty.GAME_ID].ToString();
            }
            else
            {
                return null;
            }
        }
    }

    public class EmptyMatchmakingParams : IMatchmakingParams
    {
        /// <summary>
        /// This is never assigned, so it holds the enum's default value.
        /// </summary>
        public RoomType RoomType { get; }

        public Hashtable Hashtable { get; } = new Hashtable();

        public EmptyMatchmakingParams()
        {
        }
    }

    public class ContentMatchmaking : IMatchmakingParams
    {
        public RoomType RoomType { get; }

        public Hashtable Hashtable { get; }

        /// <summary>
        /// Both entries go into a new table, so a State holding these parameters returns
        /// contentId's string form from GetContentId.
        /// </summary>
        public ContentMatchmaking(RoomType roomType, string contentId)
        {
            RoomType = roomType;
            Hashtable = new Hashtable();
            Hashtable.Add(RoomProperty.GAME_ID, contentId);
            Hashtable.Add(RoomProperty.ROOM_TYPE, roomType);
        }
    }
}
