/*
 * Carries friend-request traffic over two channels. REST calls change state on the server, and
 * peer-to-peer private messages notify the other user. The constructor subscribes once to incoming
 * private messages and routes them by header into subjects. Callers read those through the OnX
 * methods, and Dispose ends that subscription. Each outgoing operation returns an observable that
 * sends its peer message in a Do step. The message is therefore sent only when a caller subscribes
 * and the REST call succeeds. Responses, unfriends and cancels first require their URL to point at
 * the configured server host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Configuration;
using TaldeVik.Multiplayer;
using UniRx;
using UnityEngine;

namespace TaldeVik.Social
{
    public class FriendRequestClient : System.IDisposable
    {
        /// <summary>
        /// Headers are compared for exact equality. Each outgoing operation sends one header, and
        /// the dispatcher in the constructor must recognise it.
        /// </summary>
        private const string FriendRequestHeader = "FR";
        private const string FriendRequestResponseHeader = "FRR";
        private const string UnfriendHeader = "FRU";
        private const string CancelHeader = "FRC";

        public const string FriendRequestAcceptedStatus = "accepted";
        public const string FriendRequestRejectedStatus = "rejected";
        public const string FriendRequestPendingStatus = "pending";

        /// <summary>
        /// The subjects relay each message only to current subscribers. A message that arrives
        /// before anyone subscribes is lost.
        /// </summary>
        private readonly Subject<FriendRequest> friendRequests = new Subject<FriendRequest>();
        private readonly Subject<FriendRequestResponse> friendRequestAccepted = new Subject<FriendRequestResponse>();
        private readonly Subject<FriendRequestResponse> friendRequestRejected = new Subject<FriendRequestResponse>();
        private readonly Subject<string> unfriends = new Subject<string>();
        private readonly Subject<string> cancels = new Subject<string>();

        private readonly IP2PClient p2pManager;
        private readonly IRestClient restClient;
        private readonly IDisposable privateMessageSubscription;

        public FriendRequestClient(IP2PClient p2p, IRestClient restClient)
        {
            p2pManager = p2p;
            this.restClient = restClient;

            privateMessageSubscription = p2pManager.OnPrivateMessage().Subscribe(message =>
            {
                if (message.header == FriendRequestHeader)
                {
                    friendRequests.OnNext(JsonUtility.FromJson<FriendRequest>(message.body));
                }

                else if (message.header == FriendRequestResponseHeader)
                {
                    var response = JsonUtility.FromJson<FriendRequestResponse>(message.body);
                    // senderId is NonSerialized, so JsonUtility never fills it. It is set here
                    // from the transport's sender id.
                    response.senderId = message.fromUserId;
                    // Only the accepted and rejected statuses are forwarded. A response with any
                    // other status, such as pending, is dropped.
                    if (response.status == FriendRequestAcceptedStatus)
                    {
                        friendRequestAccepted.OnNext(response);
                    }
                    else if (response.status == FriendRequestRejectedStatus)
                    {
                        friendRequestRejected.OnNext(response);
                    }
                }
                else if (message.header == UnfriendHeader)
                {
                    unfriends.OnNext(message.fromUserId);
                }
                else if (message.header == CancelHeader)
                {
                    cancels.OnNext(message.fromUserId);
                }
            });
        }

        public void Connect(string userId)
        {
            p2pManager.Connect(userId);
        }

        public IObservable<FriendRequest> OnFriendRequestReceived()
        {
            return friendRequests;
        }

        public IObservable<FriendRequestResponse> OnFriendRequestAccepted()
        {
            return friendRequestAccepted;
        }

        public IObservable<FriendRequestResponse> OnFriendRequestRejected()
        {
            return friendRequestRejected;
        }

        public IObservable<string> OnUnfriendReceived()
        {
            return unfriends;
        }

        public IObservable<string> OnCancelReceived()
        {
            return cancels;
        }
        public IObservable<FriendRequest> SendRequestAsync(string userId)
        {
            // The request is posted to the target user's friend-requests endpoint. The form
            // carries the caller's own user id.
            var targetUrl = $"{ConfigurationManager.BuildConfiguration.ServerUrl}/api/v2/users/{userId}/friend-requests/";

            var form = new WWWForm();
            form.AddField("user-id", p2pManager.UserId);

            var headers = new Dictionary<string, string>
            {
                {"Authorization", "Bearer " + MultiplayerWebRequestManager.socialLoginToken}
            };
            // A web error is logged and then re-thrown, so subscribers still get OnError, and the
            // peer message below is never sent.
            var request = restClient.Post(targetUrl, form, headers)
                .Catch((WWWErrorException ex) =>
                {
                    Debug.LogError(ex.RawErrorMessage);
                    return Observable.Throw<string>(ex);
                });
            var response = request.Select(JsonUtility.FromJson<FriendRequestObject>);

            return response.Select(
                friendRequest =>
                {
                    // The server's url for the new request becomes responseURL. The recipient
                    // later patches that URL to accept or reject.
                    var newRequest = new FriendRequest();
                    newRequest.responseURL = friendRequest.url;
                    newRequest.fromUserId = p2pManager.UserId;
                    newRequest.toUserId = userId;

                    return newRequest;
                }
            ).Do(friendRequest =>
                {
                    p2pManager.SendPrivateMessage(userId, FriendRequestHeader, friendRequest);
                });

        }

        public IObservable<FriendRequestResponse> AcceptFriendRequest(FriendRequest friendRequest)
        {
            // The response goes to the user who sent the request, and the PATCH targets that
            // request's responseURL.
            return SendResponseAsync(friendRequest.fromUserId, friendRequest.responseURL, FriendRequestAcceptedStatus, socialAccessToken: MultiplayerWebRequestManager.socialLoginToken); 
        }

        public IObservable<FriendRequestResponse> RejectFriendRequest(FriendRequest friendRequest)
        {
            return SendResponseAsync(friendRequest.fromUserId, friendRequest.responseURL, FriendRequestRejectedStatus, socialAccessToken: MultiplayerWebRequestManager.socialLoginToken); 
        }

        /// <summary>
        /// The URL passes only if both it and the configured server URL parse as absolute, it uses
        /// http or https, and its host equals the server's host, ignoring case. Port and path are
        /// not compared. A relative URL always fails.
        /// </summary>
        private static bool IsServerUrl(string url)
        {
            Uri target, server;
            return Uri.TryCreate(url, UriKind.Absolute, out target)
                && Uri.TryCreate(ConfigurationManager.BuildConfiguration.ServerUrl, UriKind.Absolute, out server)
                && (target.Scheme == Uri.UriSchemeHttps || target.Scheme == Uri.UriSchemeHttp)
                && string.Equals(target.Host, server.Host, StringComparison.OrdinalIgnoreCase);
        }

        private IObservable<FriendRequestResponse> SendResponseAsync(string userId, string responseUrl, string statusResponse, string socialAccessToken)
        {
            if (!IsServerUrl(responseUrl))
            {
                // A URL that fails the check produces an error observable without any network call
                // or peer message.
                return Observable.Throw<FriendRequestResponse>(new ArgumentException("Response URL does not point to the configured server.", nameof(responseUrl)));
            }
            // The body is built by hand and gives, for example, { "status": "accepted"} for an
            // accept.
            var accessPayload = "{ \"status\": \"" + statusResponse +"\"}";
            var headers = new Dictionary<string, string>
            {
                {"Authorization", "Bearer " + socialAccessToken},
                {"Content-Type", "application/json"}
            };
            var response = restClient.Patch(responseUrl, accessPayload, headers).Select(JsonUtility.FromJson<FriendRequestResponse>);
            return response.Do(friendRequestResponse =>
                {
                    // The parsed server response is relayed under the response header. The
                    // receiver then routes it by its status field.
                    p2pManager.SendPrivateMessage(userId, FriendRequestResponseHeader, friendRequestResponse);
                });
        }

        public IObservable<Unit> SendUnfriendAsync(string userId, string friendshipUrl, string socialAccessToken)
        {
            if (!IsServerUrl(friendshipUrl))
            {
                return Observable.Throw<Unit>(new ArgumentException("Friendship URL does not point to the configured server.", nameof(friendshipUrl)));
            }
            var headers = new Dictionary<string, string>
            {
                {"Authorization", "Bearer " + socialAccessToken}
            };
            return restClient.Delete(friendshipUrl, headers).Do(_ =>
            {
                // The unfriend message has no body. The receiver only reads the sender's id from
                // it.
                p2pManager.SendPrivateMessage(userId, UnfriendHeader);
            });
        }

        public IObservable<Unit> CancelFriendRequest(string userId, string responseUrl, string socialAccessToken)
        {
            if (!IsServerUrl(responseUrl))
            {
                return Observable.Throw<Unit>(new ArgumentException("Response URL does not point to the configured server.", nameof(responseUrl)));
            }
            var headers = new Dictionary<string, string>
            {
                {"Authorization", "Bearer " + socialAccessToken}
            };
            return restClient.Delete(responseUrl, headers).Do(_ =>
            {
                // The cancel message has no body. The receiver gets only the sender's id.
                p2pManager.SendPrivateMessage(userId, CancelHeader);
            });
        }

        public void Dispose()
        {
            privateMessageSubscription.Dispose();
        }
    }


    [System.Serializable]
    public class FriendRequest
    {
        public string responseURL;
        public string fromUserId;
        public string toUserId;
    }

    /// <summary>
    /// Holds a list of friend requests from the server, with a count and the entries. Nothing in
    /// this class uses it.
    /// </summary>
    [System.Serializable]
    public class FriendRequests 
    {
        public int count;
        public FriendRequestObject[] results;
    }

    [System.Serializable]
    public class FriendRequestResponse
    {
        /// <summary>
        /// Field names match the JSON keys exactly, because JsonUtility maps by field name. That is
        /// why some fields use snake_case.
        /// </summary>
        [System.NonSerialized]
        public string senderId;
        public string url;
        public string status;
        public BackendObjects.User from_user;
        public string friendship_url;
    }

    [System.Serializable]
    public class FriendRequestObject
    {
        public string url;
        public string status;
        public BackendObjects.User to_user;
        public BackendObjects.User from_user;
    }
}
