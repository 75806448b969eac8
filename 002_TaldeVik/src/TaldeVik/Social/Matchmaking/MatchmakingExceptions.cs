/*
 * Matchmaking failures that carry text meant for the user; each subclass lets callers tell which
 * failure happened.
 */
using System;

namespace TaldeVik.Social.Matchmaking
{
    public class MatchmakingException : Exception
    {
        public string UserErrorMessage { get; }
        /// <summary>
        /// The text is kept only in UserErrorMessage; Exception.Message keeps its default text.
        /// </summary>
        public MatchmakingException(string userErrorMessage)
        {
            this.UserErrorMessage = userErrorMessage;
        }
    }

    public class RoomFullException : MatchmakingException
    {
        public RoomFullException(string userErrorMessage) : base(userErrorMessage)
        {
        }
    }

    public class AlreadyInRoomException : MatchmakingException
    {
        public AlreadyInRoomException(string userErrorMessage) : base(userErrorMessage)
        {
        }
    }
    public class MatchmakingJoinRandomFailed : MatchmakingException
    {
        public MatchmakingJoinRandomFailed(string userErrorMessage) : base(userErrorMessage)
        {
        }
    }
}
