/*
 * Holds the local user and an in-memory cache of other users keyed by Id, and announces changes
 * through EventManager. Other code fills the cache with CacheUser and reads it with TryGetUser or
 * the friend queries. RefreshUser raises a per-user change event that AddFriendComponent filters
 * by id, while Refresh raises a list refresh carrying the users shown in the friends list. LogOut
 * resets the local user's social data and empties the cache, so lookups fail until users are
 * cached again. The rest of the file defines the event argument types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Multiplayer.Customization;
using UnityEngine;

namespace TaldeVik.Social
{
    public class UserManager
    {
        /// <summary>
        /// Keyed by TaldeVikUser.Id; because this is a Dictionary, a null id throws on lookup or
        /// insert.
        /// </summary>
        private readonly Dictionary<string, TaldeVikUser> _masterUserCache = new Dictionary<string, TaldeVikUser>();
        /// <summary>
        /// Created once and never replaced; LogOut only resets its SocialData, so references held
        /// elsewhere stay valid.
        /// </summary>
        private TaldeVikUser _localUser;

        public UserManager()
        {
            _localUser = new TaldeVikUser();
        }

        public IEnumerable<string> GetFriendIds()
        {
            // Lazy LINQ query: it reads the cache when enumerated, not when called, so the result
            // reflects later changes.
            return _masterUserCache.Values.Where(x => x.Relationship == Relationship.Friend).Select(x => x.Id);
        }

        /// <summary>
        /// A user whose Id is already cached replaces the old object rather than merging with it,
        /// so fields set only on the old instance are lost.
        /// </summary>
        public void CacheUser(TaldeVikUser user)
        {
            if (_masterUserCache.ContainsKey(user.Id))
            {
                _masterUserCache[user.Id] = user;
            }
            else
            {
                _masterUserCache.Add(user.Id, user);
            }
        }

        public TaldeVikUser LocalUser
        {
            get
            {
                return _localUser;
            }
        }

        public bool UserIsCached(string userId)
        {
            return _masterUserCache.ContainsKey(userId);
        }

        /// <summary>
        /// A miss is logged as an error as well as returning false, so callers such as
        /// AddFriendComponent.Refresh that probe uncached ids produce error logs.
        /// </summary>
        public bool TryGetUser(string id, out TaldeVikUser user)
        {
            if(_masterUserCache.ContainsKey(id))
            {
                user = _masterUserCache[id];
                return true;
            }
            else
            {
                Debug.LogError("Unable to find user with the id: " + id);
                user = null;
                return false;
            }
        }

        public void LogOut()
        {
            _localUser.SocialData = SocialData.Default;
            _masterUserCache.Clear();
        }

        /// <summary>
        /// Pending users are included alongside friends; AddFriendComponent shows these pending
        /// users with the inactive icon.
        /// </summary>
        public IEnumerable<TaldeVikUser> GetDisplayedFriendsListUsers()
        {
            return _masterUserCache.Values.Where(x => x.Relationship == Relationship.Friend || x.Relationship == Relationship.Pending);
        }

        public void RefreshUser(string userId)
        {
            EventManager.Raise<LLUserIdEventArgs>(Events.USER_PROPERTY_CHANGED, this, new LLUserIdEventArgs(userId));
        }

        public void Refresh()
        {
            // The args carry the lazy query itself, so handlers see the cache as it is when they
            // enumerate it.
            EventManager.Raise(Events.LL_USER_REFRESH, this, new TaldeVikUserEventArgs(GetDisplayedFriendsListUsers()));
        }
    }
    #region UserManager Event Args

    /// <summary>
    /// Carries the Facebook login outcome. FacebookConnectView reads IsSuccess together with
    /// Result's Cancelled and Error, and nothing here stops Result from being null.
    /// </summary>
    public class FacebookLoginResponseEventArgs : EventArgs
    {
        private bool _isSuccess;
        private Facebook.Unity.IResult _result;

        public FacebookLoginResponseEventArgs(bool isSuccess, Facebook.Unity.IResult result)
        {
            _isSuccess = isSuccess;
            _result = result;
        }

        public bool IsSuccess
        {
            get
            {
                return _isSuccess;
            }
        }

        public Facebook.Unity.IResult Result
        {
            get
            {
                return _result;
            }
        }
    }

    public class SocialLoginEventArgs : EventArgs
    {
        public SocialLoginEventArgs(SocialData socialData)
        {
            SocialData = socialData;
        }

        public SocialData SocialData { get; set; }
    }

    /// <summary>
    /// Wraps the users sent with LL_USER_REFRESH; the sequence is stored as given.
    /// </summary>
    public class TaldeVikUserEventArgs : EventArgs
    {
        private IEnumerable<TaldeVikUser> _taldeVikUsers;

        public TaldeVikUserEventArgs(IEnumerable<TaldeVikUser> users)
        {
            _taldeVikUsers = users;
        }

        public IEnumerable<TaldeVikUser> TaldeVikUsers
        {
            get
            {
                return _taldeVikUsers;
            }
        }
    }

    public class LLFriendRemovedArgs : EventArgs
    {
        private TaldeVikUser fUser;
        public LLFriendRemovedArgs(TaldeVikUser user)
        {
            fUser = user;
        }

        public TaldeVikUser User
        {
            get
            {
                return fUser;
            }
        }
    }

    public class LLFriendRequestResponseArgs : EventArgs
    {
        public string UserID;
        public string FriendshipUrl;
        public string Status;

        public LLFriendRequestResponseArgs(string toUserId, string friendshipUrl, string status)
        {
            UserID = toUserId;
            FriendshipUrl = friendshipUrl;
            Status = status;
        }
    }

    public class LLFriendRequest : EventArgs
    {

        public LLFriendRequest(string userId, string status, string responseURL)
        {
            UserID = userId;
            Status = status;
            ResponseURL = responseURL;

        }
        public string UserID { get; set; }
        public string Status { get; set; }

        public string ResponseURL { get; set; }
    }

    public class LLUserInviteResponseEventArgs : EventArgs
    {
        private string _userID;
        private string _response;

        public LLUserInviteResponseEventArgs(string userID, string response)
        {
            _userID = userID;
            _response = response;
        }

        public string UserID
        {
            get
            {
                return _userID;
            }
        }

        public string Response
        {
            get
            {
                return _response;
            }
        }
    }
    /// <summary>
    /// Carries the id for USER_PROPERTY_CHANGED; listeners compare it with their own id.
    /// </summary>
    public class LLUserIdEventArgs : EventArgs
    {
        private string _userID;

        public LLUserIdEventArgs(string userID)
        {
            _userID = userID;
        }

        public string UserID
        {
            get
            {
                return _userID;
            }
        }
    }

    /// <summary>
    /// The constructor takes availability before online state.
    /// </summary>
    public class LLUserStatusEvtArgs : EventArgs
    {
        private bool _isOnline;
        private bool _isAvailable;
        private string _userID;

        public LLUserStatusEvtArgs(string id, bool available, bool online)
        {
            _userID = id;
            _isAvailable = available;
            _isOnline = online;
        }

        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
        }

        public string UserID
        {
            get
            {
                return _userID;
            }
        }
    }
    #endregion
}
