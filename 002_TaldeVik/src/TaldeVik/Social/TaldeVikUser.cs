/*
 * Serializable record for one known user: its relationship to the local user, social profile data,
 * and any friend request or room invitation.
 */
using System;
using TaldeVik.Multiplayer.Customization;
using UnityEngine;

namespace TaldeVik.Social
{
    [Serializable]
    public class TaldeVikUser
    {
        //  Serialized for Inspector

        [SerializeField]
        public bool isFacebookFriend = false;

        public Relationship Relationship;
        public string friendshipURL;
        public RoomInvitation RoomInvitation;

        public SocialData SocialData;
        public FriendRequest FriendRequest;

        /// <summary>
        /// Starts from SocialData.Default so Id can be read before real data is set.
        /// </summary>
        public TaldeVikUser()
        {
            SocialData = SocialData.Default;
        }
        /// <summary>
        /// Builds social data from a backend user, passing false as the first flag and the numeric
        /// id as a string.
        /// </summary>
        public TaldeVikUser(BackendObjects.User user)
        {
            SocialData = new SocialData(false, user.id.ToString(), user.username, user.display_name, user.picture);
        }
        public string Id
        {
            get
            {
                return SocialData.socialID;
            }
        }

        public bool IsFacebookFriend
        {
            get
            {
                return isFacebookFriend;
            }
        }
    }
}
