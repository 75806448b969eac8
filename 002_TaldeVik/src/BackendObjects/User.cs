/*
 * Serializable data shapes for backend replies: a user profile with its linked login providers, a
 * login reply that pairs an access token with its user, and a friends list of users with a count.
 */
namespace BackendObjects
{
    using System;

    [Serializable]
    public class User
    {
        public int id;
        public string username;
        public string display_name;
        public string picture;
        public Connections[] connections;
        public string avatar_url;
        public string room_url;

        public string friendship_url;

        [Serializable]
        public class Connections
        {
            public string provider;
            /// <summary>
            /// Nullable, so a connection can leave expiry unknown rather than false.
            /// </summary>
            public bool? expired;
        }
    }

    [Serializable]
    public class LoginData
    {
        public AccessToken access_token;

        public User user;

        [Serializable]
        public class AccessToken
        {
            public string token;

            /// <summary>
            /// Kept as text; nothing here parses it into a time.
            /// </summary>
            public string expires;
        }
    }

    [Serializable]
    public class FriendsList
    {
        public int count;
        public User[] results;
    }
}
