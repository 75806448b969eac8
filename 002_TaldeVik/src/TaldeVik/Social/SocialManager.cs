/*
 * Runs the client's social layer: backend login, the friends list and friend requests, online
 * presence, room invites and join requests between users. SendLoginData is the entry point. When
 * it succeeds it stores the backend token and shares the local user's social data. It then
 * connects the P2P client and starts InitializeFriendsList, which loads friends and pending
 * requests in that order. Presence events, backend friend-request events and Photon room events
 * then change the cached TaldeVikUser records kept by userManager, and the two lists of user ids
 * this client has sent requests or invites to. Most changes end with RefreshUser followed by
 * Refresh so the views show the new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AssetBundles;
using BackendObjects;
using ExitGames.Client.Photon;
using Facebook.Unity;
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Notifications;
using TaldeVik.Social.Matchmaking;
using SolveTor;
using UniRx;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace TaldeVik.Social
{
    public class SocialManager : IDisposable
    {
        /// <summary>
        /// Presence source: it reports user status changes and tracks the ids passed to
        /// SubscribeToUsers, which RefreshP2PManagerFriendList keeps equal to the current friend
        /// ids.
        /// </summary>
        private readonly IP2PClient p2pManager;
        private readonly FacebookManager facebookManager;
        private readonly MultiplayerWebRequestManager multiplayerWebRequestManager;
        private readonly ProfileManager profileManager;
        private readonly IMatchmakingClient matchmakingClient;
        private readonly EnvironmentProvider environmentProvider;
        private readonly IContentRepository contentRepository;

        private readonly FriendRequestClient friendRequestClient;
        private readonly RoomInviteClient roomInviteClient;
        private readonly RoomJoinClient roomJoinClient;
        private readonly UserManager userManager;
        private readonly ApplicationState applicationState;

        /// <summary>
        /// Zenject fills this field after the constructor runs, so it is still null inside the
        /// constructor and only the methods called later use it.
        /// </summary>
        [Inject]
        private readonly AnalyticsManager analytics = null;

        /// <summary>
        /// Holds the settings and application-pause subscriptions so that Dispose can end them.
        /// </summary>
        private CompositeDisposable stateDisposables = new CompositeDisposable();

        /// <summary>
        /// Error notifications stay 20 seconds, plain notices 10 and notices with buttons 30.
        /// </summary>
        private readonly TimeSpan ErrorNotificationTimeout = TimeSpan.FromSeconds(20);
        private readonly TimeSpan NonActionableNotificationTimeout = TimeSpan.FromSeconds(10);
        private readonly TimeSpan ActionableNotificationTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Ids of users this client has a pending friend request out to. It blocks duplicate sends
        /// in SendFriendRequest, drives the auto-accept in HandleFriendRequest, and is cleared
        /// through ResetUserAsStranger and LogOut.
        /// </summary>
        private List<string> _mySentFriendRequestsUserIds = new List<string>();
        /// <summary>
        /// Ids of users invited to this client's room. Entries drop out when that user goes
        /// offline, joins this room or is reset, and all are cleared on LogOut.
        /// </summary>
        private List<string> _mySentRoomInvitesUserIds = new List<string>();

        /// <summary>
        /// Takes every collaborator as a dependency and wires all event sources at once, so events
        /// can arrive as soon as construction ends.
        /// </summary>
        public SocialManager(P2PManager p2pManager, FacebookManager facebookManager,
            MultiplayerWebRequestManager multiplayerWebRequestManager, FriendRequestClient friendRequestClient,
            RoomInviteClient roomInviteClient, RoomJoinClient roomJoinClient, EnvironmentProvider environmentProvider,
            IContentRepository contentRepository, IMatchmakingClient matchmakingClient, ProfileManager profileManager, UserManager userManager,
            ApplicationState applicationState)
        {
            this.matchmakingClient = matchmakingClient;
            this.p2pManager = p2pManager;
            this.facebookManager = facebookManager;
            this.multiplayerWebRequestManager = multiplayerWebRequestManager;
            this.friendRequestClient = friendRequestClient;
            this.roomInviteClient = roomInviteClient;
            this.environmentProvider = environmentProvider;
            this.roomJoinClient = roomJoinClient;
            this.contentRepository = contentRepository;
            this.profileManager = profileManager;
            this.userManager = userManager;
            this.applicationState = applicationState;

            // Presence changes from the P2P client update IsConnected on cached users.
            p2pManager.userOnlineStatusUpdated += HandleUserStatusUpdated;
            // Joining a room subscribes HandleSocialUpdatesInThisRoom to the room's social
            // broadcaster, and leaving the room removes it again.
            PhotonNetworkEventDispatcher.onLeftRoom += HandleLeftRoom;
            PhotonNetworkEventDispatcher.onPhotonPlayerConnected += HandlePhotonPlayerConnected;
            PhotonNetworkEventDispatcher.onPhotonPlayerDisconnected += HandlePhotonPlayerDisconnected;
            PhotonNetworkEventDispatcher.onJoinedRoom += HandleJoinedRoom;

            // SkipWhile drops the leading null values until settings first arrive; Facebook is
            // then initialized with the app id, and again on each later emission.
            applicationState.Settings
                .SkipWhile(settings => settings == null)
                .Subscribe(settings => { facebookManager.Initialize(settings.facebookAppId); })
                .AddTo(stateDisposables);

            // When the app resumes (pause status false) and Facebook still reports a login, the
            // P2P client reconnects with the local user id. First() takes one result of each
            // connect attempt.
            Observable.EveryApplicationPause()
                .Where(pauseStatus => !pauseStatus)
                .Where(_ => FB.IsLoggedIn)
                .SelectMany(_ => p2pManager.ConnectAsync(userManager.LocalUser.Id).First())
                .Subscribe()
                .AddTo(stateDisposables);

            // Backend friend events from other users go to the Handle* methods below, which update
            // the cached user records.
            friendRequestClient.OnFriendRequestReceived().Subscribe(HandleFriendRequest);

            friendRequestClient.OnFriendRequestAccepted().Subscribe(HandleFriendRequestAccepted);

            friendRequestClient.OnFriendRequestRejected().Subscribe(HandleFriendRequestRejected);

            friendRequestClient.OnUnfriendReceived().Subscribe(HandleUnfriendReceieved);
            friendRequestClient.OnCancelReceived().Subscribe(HandleFriendRequestCancelReceived);

            roomInviteClient.OnRoomInviteReceived().Subscribe(HandleRoomInviteReceived);

            // Accept and reject replies to room invites are only logged here.
            roomInviteClient.OnRoomInviteAccepted().Subscribe(_ => Debug.Log("User accepted invite"));

            roomInviteClient.OnRoomInviteRejected().Subscribe(_ => Debug.Log("User rejected invite"));

            // Answers another user's JoinUser request. The sender always gets a response: either
            // this client's current room id, or an error when the client is not in a room.
            roomJoinClient.OnJoinRequestReceived().Subscribe(joinRequest =>
            {
                var joinResponse = new RoomJoinResponse();
                if (!this.matchmakingClient.RoomState.Value.InRoom)
                {
                    joinResponse.isError = true;
                    joinResponse.errorMessage = "User is not in room and cannot be joined.";
                }
                else
                {
                    joinResponse.roomId = matchmakingClient.RoomState.Value.RoomId;
                }

                roomJoinClient.SendJoinResponse(joinRequest.senderId, joinResponse);
            });

            // Handles the reply to this client's own JoinUser call. On success it joins the given
            // room and loads that room's content. A MatchmakingException, or an error reply, is
            // shown as a "Join Error" notification.
            roomJoinClient.OnJoinRequestResponse()
                .Do(joinResponse =>
                {
                    if (!joinResponse.isError)
                    {
                        matchmakingClient.JoinRoom(joinResponse.roomId)
                            .Select(state => state.GetContentId())
                            .Do(environmentProvider.LoadContent)
                            .CatchIgnore((MatchmakingException ex) =>
                            {
                                var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                                notification.Title = "Join Error";
                                notification.Body = ex.Message;
                                notification.Show(ErrorNotificationTimeout);
                            })
                            .Subscribe();
                    }
                    else
                    {
                        var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                        notification.Title = "Join Error";
                        notification.Body = joinResponse.errorMessage;
                        notification.Show(ErrorNotificationTimeout);
                    }
                })
                .Subscribe();
        }

        /// <summary>
        /// SendLoginData calls this after login. The work runs as a coroutine on the main thread
        /// dispatcher because the backend calls are coroutines.
        /// </summary>
        public void InitializeFriendsList()
        {
            MainThreadDispatcher.StartCoroutine(InitializeFriendsListCoroutine());
        }

        /// <summary>
        /// Friends are fetched before requests so that a request involving someone already cached
        /// as Friend keeps that relationship (see the check in GetFriendRequestFromBackend). Only
        /// then is the P2P presence list rebuilt from the friend ids. For the analytics call, 5
        /// displayed users of whom 3 are friends would log (3, 5).
        /// </summary>
        IEnumerator InitializeFriendsListCoroutine()
        {
            yield return GetFriendsListFromBackend();
            yield return GetFriendRequestFromBackend();

            userManager.Refresh();
            RefreshP2PManagerFriendList();
            // Raise an event when friends list gets initialized
            EventManager.Raise(Events.FRIENDSLIST_INITIALIZED, this, null);

            var firstDisplayedList = userManager.GetDisplayedFriendsListUsers();
            
            // - Analytics - 
            analytics.LogEvent_FriendListRefreshed(
                firstDisplayedList.Count(user => user.Relationship == Relationship.Friend),
                firstDisplayedList.Count()
            );
        }

        /// <summary>
        /// Returns a user to the no-relationship state and forgets any friend request or room
        /// invite this client sent them. The lists are cleaned even if the user is not cached. It
        /// does not refresh the user, so callers that need the view updated call RefreshUser
        /// themselves.
        /// </summary>
        void ResetUserAsStranger(string userId)
        {
            if (userManager.TryGetUser(userId, out TaldeVikUser user))
            {
                user.Relationship = Relationship.Stranger;
                user.FriendRequest = null;
                user.friendshipURL = string.Empty;
            }

            if (_mySentFriendRequestsUserIds.Contains(userId))
            {
                _mySentFriendRequestsUserIds.Remove(userId);
            }

            if (_mySentRoomInvitesUserIds.Contains(userId))
            {
                _mySentRoomInvitesUserIds.Remove(userId);
            }
        }

        /// <summary>
        /// Offline clears IsConnected and withdraws any sent room invite, because an offline user
        /// cannot act on it. Online sets IsConnected only for users already cached. For any status
        /// the user and the list are refreshed afterwards.
        /// </summary>
        void HandleUserStatusUpdated(string userId, UserStatus status)
        {
            if (status == UserStatus.Offline)
            {
                // Checking if user exists before setting the IsConnected value
                if (userManager.TryGetUser(userId, out TaldeVikUser offlineUser))
                {
                    offlineUser.SocialData.IsConnected = false;
                }

                _mySentRoomInvitesUserIds.Remove(userId);
            }
            else if (status == UserStatus.Online && userManager.TryGetUser(userId, out TaldeVikUser user))
            {
                user.SocialData.IsConnected = true;
            }

            userManager.RefreshUser(userId);
            userManager.Refresh();
        }

        /// <summary>
        /// diff maps broadcaster keys to the social data now shared by players in this room; null
        /// entries are skipped.
        /// </summary>
        void HandleSocialUpdatesInThisRoom(Dictionary<string, SocialData> diff)
        {
            foreach (var socialData in diff.Values)
            {
                if (socialData != null)
                {
                    //If this user is not cached, cache it with this social data
                    if (!userManager.UserIsCached(socialData.socialID))
                    {
                        // An unknown player in the room is cached as a Stranger built from a copy
                        // of the broadcast fields.
                        var newUser = new TaldeVikUser();
                        newUser.SocialData = new SocialData(socialData.IsConnected, socialData.socialID,
                            socialData.userName, socialData.displayName, socialData.profilePicURL);
                        newUser.Relationship = Relationship.Stranger;
                        userManager.CacheUser(newUser);
                    }
                    //This user is already cached, update it.
                    else
                    {
                        if (userManager.TryGetUser(socialData.socialID, out TaldeVikUser userInfo))
                        {
                            // A known player's cached social fields are overwritten one by one, so
                            // the existing TaldeVikUser object and its relationship stay in place.
                            userInfo.SocialData.IsConnected = socialData.IsConnected;
                            userInfo.SocialData.socialID = socialData.socialID;
                            userInfo.SocialData.userName = socialData.userName;
                            userInfo.SocialData.displayName = socialData.displayName;
                            userInfo.SocialData.profilePicURL = socialData.profilePicURL;
                        }
                    }

                    // The player is now in the same room, so any invite between this client and
                    // that user no longer applies.
                    RemoveRoomInvite(socialData.socialID);
                }
            }
        }
        
        /// <summary>
        /// Fallback error notification for failures that have no status code.
        /// </summary>
        void ShowGenericErrorMessage()
        {
            var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
            notification.Title = "Error";
            notification.Body = "Something went wrong please try again later.";
            notification.Show(ErrorNotificationTimeout);
        }
        
        /// <summary>
        /// Same message, but the status code goes into the title, so a 500 shows as "500 Error".
        /// </summary>
        void ShowGenericErrorMessage(long responseCode)
        {
            var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
            notification.Title = $"{responseCode} Error";
            notification.Body = "Something went wrong please try again later.";
            notification.Show(ErrorNotificationTimeout);
        }

        /// <summary>
        /// Asks the target user for their room id. The answer comes back through the
        /// OnJoinRequestResponse handler wired in the constructor.
        /// </summary>
        public void JoinUser(string userId)
        {
            roomJoinClient.SendJoinRequest(userId);
        }

        /// <summary>
        /// e.fromUserId is the other user. If this client already has a request out to them, the
        /// two requests are mutual, so the incoming one is accepted at once.
        /// </summary>
        private void HandleFriendRequest(FriendRequest e)
        {
            //If I sent this user a friend request then accept it
            if (_mySentFriendRequestsUserIds.Contains(e.fromUserId))
            {
                friendRequestClient.AcceptFriendRequest(e).Subscribe();
            }

            // The request is stored on the cached user and shown with accept and decline buttons.
            // If the sender is not cached, nothing is stored and no notification is shown.
            if (userManager.TryGetUser(e.fromUserId, out TaldeVikUser user))
            {
                user.FriendRequest = e;
                
                var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                notification.Title = LorraRex.LocManager.LocalizeString("FC2FXSF6T7");
                notification.Body = user.SocialData.displayName + " " + LorraRex.LocManager.LocalizeString("99J6K7ITF5");
                notification.YesButton = new Notification.Button(LorraRex.LocManager.LocalizeString("HUOX7V9C2G"), () => AcceptFriendRequest(e.fromUserId));
                notification.NoButton = new Notification.Button(LorraRex.LocManager.LocalizeString("ZV5C2QB68M"), () => RejectFriendRequest(e.fromUserId));
                notification.Show();
            }
        }

        /// <summary>
        /// Presence is tracked only for users cached as Friend, so this runs again whenever someone
        /// becomes a friend or stops being one.
        /// </summary>
        void RefreshP2PManagerFriendList()
        {
            p2pManager.SubscribeToUsers(userManager.GetFriendIds());
        }
        
        /// <summary>
        /// Caches every backend friend as Friend along with the friendship URL that Unfriend later
        /// sends to the backend. A failed fetch raises the login-error event. The outer yield waits
        /// for the nested request coroutine to finish.
        /// </summary>
        IEnumerator GetFriendsListFromBackend()
        {
            Action<BackendObjects.FriendsList> onSuccessCallback = friendsList =>
            {
                foreach (var friend in friendsList.results)
                {
                    var user = new TaldeVikUser(friend);
                    user.friendshipURL = friend.friendship_url;
                    user.Relationship = Relationship.Friend;
                    userManager.CacheUser(user);
                }
            };
            
            Action<long> onErrorCallback = responseCode =>
            {
                EventManager.Raise(Events.RECEIVED_LOGIN_ERROR_FROM_BACKEND, this, EventArgs.Empty);
            };

            yield return MainThreadDispatcher.StartCoroutine(multiplayerWebRequestManager.GetFriendsCoroutine(onSuccessCallback, onErrorCallback));
        }

        /// <summary>
        /// Each backend request has a sender and a receiver, and the code works on whichever one is
        /// not the local user. Example: with local id "7" and a request from 7 to 12, user 12 is
        /// taken and "12" is added to the sent list; with a request from 12 to 7, user 12 is taken
        /// but nothing is added.
        /// </summary>
        IEnumerator GetFriendRequestFromBackend()
        {
            Action<FriendRequests> onSuccessCallback = friendRequests =>
            {
                foreach (var item in friendRequests.results)
                {
                    string fromId = item.from_user.id.ToString();
                    string toId = item.to_user.id.ToString();
                    TaldeVikUser user = null;

                    if (fromId == userManager.LocalUser.Id)
                    {
                        if (userManager.UserIsCached(toId))
                        {
                            // If the user is reported as cached but cannot be fetched, the item is
                            // skipped.
                            if (!userManager.TryGetUser(toId, out user))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Users first seen through a request are built from the backend user
                            // record and cached.
                            user = new TaldeVikUser(item.to_user);
                            userManager.CacheUser(user);
                        }

                        _mySentFriendRequestsUserIds.Add(toId);
                    }
                    else
                    {
                        if (userManager.UserIsCached(fromId))
                        {
                            if (!userManager.TryGetUser(fromId, out user))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            user = new TaldeVikUser(item.from_user);
                            userManager.CacheUser(user);
                        }
                    }

                    // A user already cached as Friend keeps that relationship. Anyone else becomes
                    // Pending, with the request's URL stored for the later accept, reject or
                    // cancel call.
                    if (user.Relationship != Relationship.Friend)
                    {
                        user.FriendRequest = new FriendRequest()
                        {
                            fromUserId = fromId,
                            toUserId = toId,
                            responseURL = item.url
                        };
                        user.Relationship = Relationship.Pending;
                    }
                }
            };

            // Failures here raise the same event as a failed login.
            Action<long> onErrorCallback = responseCode =>
            {
                EventManager.Raise(Events.RECEIVED_LOGIN_ERROR_FROM_BACKEND, this, EventArgs.Empty);
            };

            yield return MainThreadDispatcher.StartCoroutine(multiplayerWebRequestManager.GetFriendRequestsCoroutine(onSuccessCallback, onErrorCallback));
        }

        /// <summary>
        /// True only when the local user and the target are both connected, the target is a cached
        /// Stranger, and no request is already out to them. Users that are not cached give false.
        /// </summary>
        public bool CanSendFriendRequest(string userId)
        {
            if (userManager.TryGetUser(userId, out TaldeVikUser user))
            {
                return userManager.LocalUser.SocialData.IsConnected && user.Relationship == Relationship.Stranger && user.SocialData.IsConnected && !_mySentFriendRequestsUserIds.Contains(userId);
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever userId is missing from the sent list, including when there is no
        /// request between the users at all.
        /// </summary>
        public bool IsFriendRequestSender(string userId)
        {
            return !_mySentFriendRequestsUserIds.Contains(userId);
        }

        /// <summary>
        /// Needs a cached user with a stored FriendRequest, because its responseURL and the static
        /// login token go into the cancel call.
        /// </summary>
        public void CancelFriendRequest(string userId)
        {
            if (userManager.TryGetUser(userId, out TaldeVikUser user))
            {
                friendRequestClient.CancelFriendRequest(userId, user.FriendRequest.responseURL,
                        MultiplayerWebRequestManager.socialLoginToken)
                    .CatchIgnore((UnityWebRequestErrorException e) =>
                    {
                        // A 404 is treated as already cancelled and resets the user locally. This
                        // path does not call RefreshUser or Refresh.
                        if (e.StatusCode == HttpStatusCode.NotFound)
                        {
                            //We're already stranger towards them or they were never our friend so don't do anything.
                            //This is not an expected case so log a warning message to indicate that though.
                            Debug.LogWarning(
                                "Treating friend request cancel request response code 404 as success. This should rarely occur.");
                            ResetUserAsStranger(userId);
                        }
                        else
                        {
                            ShowGenericErrorMessage((long) e.StatusCode);
                        }
                    })
                    .Do(_ =>
                    {
                        ResetUserAsStranger(userId);
                        _mySentFriendRequestsUserIds.Remove(userId);
                        userManager.RefreshUser(userId);
                        userManager.Refresh();
                    })
                    .Subscribe();
            }
        }

        /// <summary>
        /// Uses the FriendRequest stored on the user by HandleFriendRequest or the backend load. A
        /// user that is not cached is ignored.
        /// </summary>
        public void AcceptFriendRequest(string userId)
        {
            if (!userManager.TryGetUser(userId, out TaldeVikUser user))
            {
                return;
            }

            var friendRequest = user.FriendRequest;

            friendRequestClient.AcceptFriendRequest(friendRequest)
                .Do(friendRequestResponse =>
                {
                    // On success the user becomes Friend, keeping the returned friendship URL for
                    // a later Unfriend, and presence tracking is rebuilt to include them.
                    user.FriendRequest = null;
                    user.friendshipURL = friendRequestResponse.friendship_url;
                    user.Relationship = Relationship.Friend;
                    RefreshP2PManagerFriendList();
                    
                    // fromUserId of a received request is the other user, which here is the same
                    // id as userId.
                    userManager.RefreshUser(friendRequest.fromUserId);
                    userManager.Refresh();
                })
                .CatchIgnore((UnityWebRequestErrorException ex) => { ShowGenericErrorMessage((long) ex.StatusCode); })
                .Subscribe();
        }

        /// <summary>
        /// Mirrors AcceptFriendRequest. A successful reject, or a 404 meaning the request is
        /// already gone, both return the sender to Stranger and refresh the view.
        /// </summary>
        public void RejectFriendRequest(string userId)
        {
            if (!userManager.TryGetUser(userId, out TaldeVikUser user))
            {
                return;
            }

            var friendRequest = user.FriendRequest;

            friendRequestClient.RejectFriendRequest(friendRequest)
                .Do(friendRequestResponse =>
                {
                    user.FriendRequest = null;
                    ResetUserAsStranger(friendRequest.fromUserId);
                    userManager.RefreshUser(friendRequest.fromUserId);
                    userManager.Refresh();
                })
                .CatchIgnore((UnityWebRequestErrorException ex) =>
                {
                    if (ex.StatusCode == HttpStatusCode.NotFound)
                    {
                        //We're already stranger towards them or they were never our friend so don't do anything
                        ResetUserAsStranger(friendRequest.fromUserId);
                        userManager.RefreshUser(friendRequest.fromUserId);
                        userManager.Refresh();
                    }
                    else
                    {
                        ShowGenericErrorMessage((long) ex.StatusCode);
                    }
                })
                .Subscribe();
        }

        /// <summary>
        /// True only when the local user is connected and the target is cached as Friend.
        /// </summary>
        public bool CanUnfriend(string userID)
        {
            if (userManager.TryGetUser(userID, out TaldeVikUser user))
            {
                return userManager.LocalUser.SocialData.IsConnected && user.Relationship == Relationship.Friend;
            }

            return false;
        }

        /// <summary>
        /// Sends the friendship URL cached for this user. Because CatchIgnore comes before Do, the
        /// reset and the presence rebuild happen only when the call succeeds; a failure only shows
        /// the status code.
        /// </summary>
        public void Unfriend(string userID)
        {
            if (userManager.TryGetUser(userID, out TaldeVikUser user))
            {
                friendRequestClient.SendUnfriendAsync(userID, user.friendshipURL,
                        MultiplayerWebRequestManager.socialLoginToken)
                    .CatchIgnore((UnityWebRequestErrorException e) => { ShowGenericErrorMessage((long) e.StatusCode); })
                    .Do(_ =>
                    {
                        ResetUserAsStranger(userID);
                        RefreshP2PManagerFriendList();
                        userManager.RefreshUser(userID);
                        userManager.Refresh();
                    }).Subscribe();
            }
        }

        /// <summary>
        /// The sent list stops a second request to the same user before any network call is made.
        /// </summary>
        public void SendFriendRequest(string userId)
        {
            if (_mySentFriendRequestsUserIds.Contains(userId))
            {
                Debug.LogError("[SocialManager] Already sent a friend request to this user");
                return;
            }

            friendRequestClient.SendRequestAsync(userId)
                .Do(friendRequest =>
                {
                    // Local state changes only after the backend accepts the request, and only if
                    // the target is cached; an uncached target is not added to the sent list.
                    if (userManager.TryGetUser(userId, out TaldeVikUser user))
                    {
                        user.Relationship = Relationship.Pending;
                        user.FriendRequest = friendRequest;
                        _mySentFriendRequestsUserIds.Add(user.Id);
                        userManager.RefreshUser(userId);
                        userManager.Refresh();
                    }
                })
                .CatchIgnore((WWWErrorException ex) => { ShowGenericErrorMessage((long) ex.StatusCode); })
                .Subscribe();
        }

        /// <summary>
        /// The other user accepted a request this client sent; senderId identifies that user. They
        /// become Friend, presence tracking is rebuilt, and a 10 second notice with their picture
        /// is shown.
        /// </summary>
        void HandleFriendRequestAccepted(FriendRequestResponse friendRequestResponse)
        {
            if (userManager.TryGetUser(friendRequestResponse.senderId, out TaldeVikUser user))
            {
                _mySentFriendRequestsUserIds.Remove(friendRequestResponse.senderId);
                user.FriendRequest = null;
                user.friendshipURL = friendRequestResponse.friendship_url;
                user.Relationship = Relationship.Friend;
                RefreshP2PManagerFriendList();

                var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                notification.Title = LorraRex.LocManager.LocalizeString("E3S66C8EJ2");
                notification.Body = user.SocialData.displayName + " " + LorraRex.LocManager.LocalizeString("W6WYBIEJ1T");
                notification.ImageUrl = user.SocialData.profilePicURL;
                notification.Show(NonActionableNotificationTimeout);
            }
        }

        /// <summary>
        /// The other user declined. The user goes back to Stranger, which also clears the
        /// friendship URL and any invite this client sent them, and a notice is shown.
        /// </summary>
        void HandleFriendRequestRejected(FriendRequestResponse friendRequestResponse)
        {
            if (userManager.TryGetUser(friendRequestResponse.senderId, out TaldeVikUser user))
            {
                _mySentFriendRequestsUserIds.Remove(friendRequestResponse.senderId);
                user.FriendRequest = null;
                ResetUserAsStranger(friendRequestResponse.senderId);

                var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                notification.Title = LorraRex.LocManager.LocalizeString("E3S66C8EJ2");
                notification.Body = user.SocialData.displayName + " " + LorraRex.LocManager.LocalizeString("ZIPTQZCZHT");
                notification.ImageUrl = user.SocialData.profilePicURL;
                notification.Show(NonActionableNotificationTimeout);
            }
        }

        /// <summary>
        /// The other user withdrew their request, so the pending state is dropped and presence
        /// tracking is rebuilt.
        /// </summary>
        void HandleFriendRequestCancelReceived(string userId)
        {
            ResetUserAsStranger(userId);
            RefreshP2PManagerFriendList();
        }

        /// <summary>
        /// Treated the same as a withdrawn request: the user becomes a Stranger and leaves presence
        /// tracking.
        /// </summary>
        void HandleUnfriendReceieved(string userId)
        {
            ResetUserAsStranger(userId);
            RefreshP2PManagerFriendList();
        }

        /// <summary>
        /// Outside a room, a private room for the current content is created first, and the invite
        /// is sent only after the room state arrives. Inside a room, the current room id is sent
        /// straight away.
        /// </summary>
        public void SendRoomInvite(string userId)
        {
            if (!matchmakingClient.RoomState.Value.InRoom)
            {
                var matchmaking = new ContentMatchmaking(RoomType.Private, environmentProvider.CurrentContent.Value.id);
                matchmakingClient.CreateRoom(matchmaking).Do(state =>
                {
                    roomInviteClient.SendRoomInvite(userId, state.RoomId);
                }).Subscribe();
            }
            else
            {
                roomInviteClient.SendRoomInvite(userId, matchmakingClient.RoomState.Value.RoomId);
            }

            // The id is recorded, and analytics logged, right away, before any asynchronous room
            // creation has finished.
            _mySentRoomInvitesUserIds.Add(userId);
            analytics.LogEvent_SentRoomInvite(userId);
            userManager.RefreshUser(userId);
            userManager.Refresh();
        }

        /// <summary>
        /// Lets the UI hide the invite action for users already invited and not yet cleared from
        /// the list.
        /// </summary>
        public bool UserAlreadyInvitedToRoom(string userId)
        {
            return _mySentRoomInvitesUserIds.Contains(userId);
        }

        /// <summary>
        /// Only Private and Public rooms can be full. Full means the player count has reached the
        /// maximum, for example 4 of 4 gives true. Offline rooms, other types and no Photon room
        /// give false.
        /// </summary>
        bool IsMyRoomFull()
        {
            RoomType currentRoomType = matchmakingClient.RoomState.Value.RoomType;
            if (currentRoomType == RoomType.Offline)
            {
                return false;
            }
            else if (currentRoomType == RoomType.Private || currentRoomType == RoomType.Public)
            {
                return (PhotonNetwork.room == null) ? false : !(PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tells the sender the invite was accepted, then joins the room and loads its content; any
        /// exception while joining shows a localized error. The invitation is cleared and analytics
        /// logged straight away, without waiting for the join to finish.
        /// </summary>
        public void AcceptRoomInvite(RoomInvitation invitation)
        {
            roomInviteClient.AcceptRoomInvite(invitation);

            matchmakingClient.JoinRoom(invitation.RoomId)
                .Select(state => state.GetContentId())
                .Do(environmentProvider.LoadContent)
                .CatchIgnore((Exception ex) =>
                {
                    var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                    notification.Title = LorraRex.LocManager.LocalizeString("V2FXNEJ1MX");
                    notification.Body = LorraRex.LocManager.LocalizeString("DWYCDGQJ15");
                    notification.Show(ErrorNotificationTimeout);
                })
                .Subscribe();

            if (userManager.TryGetUser(invitation.SenderId, out TaldeVikUser user))
            {
                user.RoomInvitation = null;
            }

            analytics.LogEvent_RoomInviteAccepted(invitation.SenderId);
            userManager.RefreshUser(invitation.SenderId);
            userManager.Refresh();
        }

        /// <summary>
        /// Tells the sender the invite was declined, then clears the stored invitation and
        /// refreshes that user.
        /// </summary>
        public void RejectRoomInvite(RoomInvitation invitation)
        {
            roomInviteClient.RejectRoomInvite(invitation);
            analytics.LogEvent_RoomInviteRejected();
            if (userManager.TryGetUser(invitation.SenderId, out TaldeVikUser user))
            {
                user.RoomInvitation = null;
            }

            userManager.RefreshUser(invitation.SenderId);
            userManager.Refresh();
        }

        /// <summary>
        /// Clears both directions: an invitation received from this user and an invite this client
        /// sent to them. Only RefreshUser runs here; HandleSocialUpdatesInThisRoom calls this for
        /// every player in a diff.
        /// </summary>
        public void RemoveRoomInvite(string id)
        {
            if (userManager.TryGetUser(id, out TaldeVikUser user))
            {
                user.RoomInvitation = null;
            }

            if (_mySentRoomInvitesUserIds.Contains(id))
            {
                _mySentRoomInvitesUserIds.Remove(id);
            }
            
            userManager.RefreshUser(id);
        }

        /// <summary>
        /// Stores the invitation on the sender's cached record and shows it with Join and decline
        /// buttons. A sender that is not cached is still refreshed but gets no notification.
        /// </summary>
        private void HandleRoomInviteReceived(RoomInvitation invitation)
        {
            if (userManager.TryGetUser(invitation.SenderId, out TaldeVikUser user))
            {
                user.RoomInvitation = invitation;

                var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
                notification.Title = LorraRex.LocManager.LocalizeString("734LD0H3LR");
                notification.Body = LorraRex.LocManager.LocalizeString("QO25SQB50B");
                notification.ImageUrl = user.SocialData.profilePicURL;
                // Both buttons set static analytics context values before calling AcceptRoomInvite
                // or RejectRoomInvite, so the events logged there carry the "Notification"
                // context.
                notification.YesButton = new Notification.Button("Join", () =>
                {
                    AnalyticsManager.acceptRoomInviteContext = "Notification";
                    TaldeVik.Analytics.GameAnalytics.GameEnteredContext = "AcceptInviteButton";
                    TaldeVik.Analytics.GameAnalytics.GameExitedContext  = "AcceptInviteButton";
                    AcceptRoomInvite(invitation);
                });
                notification.NoButton = new Notification.Button(LorraRex.LocManager.LocalizeString("ZV5C2QB68M"),
                    () =>
                    {
                        AnalyticsManager.rejectRoomInviteContext = "Notification";
                        RejectRoomInvite(invitation);
                    });
                notification.Show();
            }

            userManager.RefreshUser(invitation.SenderId);
            userManager.Refresh();
        }

        /// <summary>
        /// Exchanges the Facebook access token for a backend login. Without a token the success
        /// path stops and logs an error, and nothing later in it runs.
        /// </summary>
        public void SendLoginData(string facebookUrl, string facebookAccessToken)
        {
            Action<LoginData> onSuccessCallback = loginData =>
            {
                if (loginData == null || loginData.access_token == null || string.IsNullOrEmpty(loginData.access_token.token))
                {
                    Debug.LogError("Critical Error: Failed to get the socialLoginToken from the backend. Social functionality will not work.");
                    return;
                }
                else
                {
                    // This static token is what CancelFriendRequest and Unfriend send to the
                    // backend.
                    MultiplayerWebRequestManager.socialLoginToken = loginData.access_token.token;
                }

                // The local user is marked connected, and the data is broadcast so other players
                // in a room can cache this user.
                SocialData mySocialData = new SocialData(true, loginData.user.id.ToString(), loginData.user.username, loginData.user.display_name, loginData.user.picture);
                profileManager.socialBroadcaster.SetMyValue(mySocialData);
                userManager.LocalUser.SocialData = mySocialData;
                // This subscription can use the friend ids cached before InitializeFriendsList has
                // loaded, and InitializeFriendsList rebuilds the presence list again when it
                // finishes.
                p2pManager.ConnectAsync(loginData.user.id.ToString()).First().Subscribe(_ =>
                {
                    p2pManager.SubscribeToUsers(userManager.GetFriendIds());
                });

                InitializeFriendsList();
            };

            // Any backend failure is reported through the login-error event; no local state
            // changes.
            Action<long> onErrorCallback = responseCode =>
            {
                EventManager.Raise(Events.RECEIVED_LOGIN_ERROR_FROM_BACKEND, this, EventArgs.Empty);
            };

            multiplayerWebRequestManager.SendLoginData(facebookUrl, facebookAccessToken, onSuccessCallback, onErrorCallback);
        }

        public void Login()
        {
            TryLoginOnDevice();
        }

        /// <summary>
        /// OVR and Daydream builds log in through the web flow; every other platform uses the
        /// permissions login.
        /// </summary>
        void TryLoginOnDevice()
        {
            if (PlatformManager.IsOVR() || PlatformManager.IsDaydream())
            {
                facebookManager.LogInThroughWeb();
            }
            else
            {
                facebookManager.LoginWithPermissions();
            }
        }

        /// <summary>
        /// Clears Facebook, profile and user state and both sent lists.
        /// HandleSocialUpdatesInThisRoom is then removed and registered again, so it is still
        /// subscribed on the broadcaster after logout.
        /// </summary>
        public void LogOut()
        {
            facebookManager.LogOut();

            profileManager.ClearSocialData();
            userManager.LogOut();
            _mySentFriendRequestsUserIds.Clear();
            _mySentRoomInvitesUserIds.Clear();

            profileManager.socialBroadcaster.UnsubscribeOther(HandleSocialUpdatesInThisRoom);
            profileManager.socialBroadcaster.SubscribeOther(HandleSocialUpdatesInThisRoom);

            // Raise an event when User logs out
            EventManager.Raise(Events.USER_LOGGED_OUT_OF_FB, this, null);
        }

        /// <summary>
        /// Pairs with HandleLeftRoom so room social updates are handled only while this client is
        /// in a room.
        /// </summary>
        public void HandleJoinedRoom()
        {
            profileManager.socialBroadcaster.SubscribeOther(HandleSocialUpdatesInThisRoom);
        }

        public void HandleLeftRoom()
        {
            profileManager.socialBroadcaster.UnsubscribeOther(HandleSocialUpdatesInThisRoom);
        }

        /// <summary>
        /// Waits once for the new player's social data. The delegate is declared as null first so
        /// the lambda can refer to itself and unsubscribe after its first call, including when the
        /// data is null.
        /// </summary>
        public void HandlePhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            Action<SocialData> handleUserSocialData = null;
            handleUserSocialData = socialData =>
            {
                if (socialData != null)
                {
                    // The invited user has now arrived in the room, so the sent invite is removed.
                    if (_mySentRoomInvitesUserIds.Contains(socialData.socialID))
                    {
                        _mySentRoomInvitesUserIds.Remove(socialData.socialID);
                    }

                    userManager.RefreshUser(socialData.socialID);
                    userManager.Refresh();
                }

                profileManager.socialBroadcaster.UnsubscribeOther(newPlayer.UserId, handleUserSocialData);
            };

            profileManager.socialBroadcaster.SubscribeOther(newPlayer.UserId, handleUserSocialData);

            var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
            notification.Title = LorraRex.LocManager.LocalizeString("OOHMFD65SI");
            notification.Body = LorraRex.LocManager.LocalizeString("6K67Q8LMB0");
            notification.Show(NonActionableNotificationTimeout);
        }

        /// <summary>
        /// Shows a leave notice and refreshes the departed player's entry by their Photon user id.
        /// </summary>
        public void HandlePhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
            notification.Title = LorraRex.LocManager.LocalizeString("TFYMA6A882");
            notification.Body = LorraRex.LocManager.LocalizeString("A09IYCXDKX");
            notification.Show(NonActionableNotificationTimeout);

            userManager.RefreshUser(otherPlayer.UserId);
            userManager.Refresh();
        }

        /// <summary>
        /// Builds the share link from the configured BranchLink. With deep-link invites on, game id
        /// 42 and social id "abc", the added query is
        /// link_type=invite&amp;game_id=42&amp;friend_id=abc; with them off it is link_type=game
        /// plus the game id, if any.
        /// </summary>
        public string GetInviteURL()
        {
            var uriBuilder = new UriBuilder(ConfigurationManager.BuildConfiguration.BranchLink);
            var parameterList = new List<string>();
            
            var deeplinkInvitesEnabled = ConfigurationManager.BuildConfiguration.DeeplinkInvitesEnabled;
            parameterList.Add($"link_type={(deeplinkInvitesEnabled ? "invite" : "game")}");
            
            // The null-conditional chain gives null when no current game is set, and then game_id
            // is left out.
            var gameId = applicationState.CurrentGame.Value?.game?.id.ToString();
            if (gameId != null)
                parameterList.Add($"game_id={gameId}");
            
            if (deeplinkInvitesEnabled) 
                parameterList.Add($"friend_id={userManager.LocalUser.SocialData.socialID}");
            
            uriBuilder.Query += string.Join("&", parameterList.ToArray());
            return uriBuilder.Uri.ToString();
        }

        /// <summary>
        /// Ends the settings and application-pause subscriptions held in stateDisposables.
        /// </summary>
        public void Dispose()
        {
            stateDisposables.Dispose();
        }
    }
}
