/*
 * Wraps a Photon Chat client so players can exchange private JSON messages and follow friends'
 * online status. ConnectAsync waits for settings with a chat app id, calls Connect, then signals
 * through connectedSubject once OnConnected runs. A per-frame Service call drives the client so
 * its listener callbacks are delivered. Incoming private messages are parsed into P2PMessage and
 * pushed to OnPrivateMessage() subscribers. Status changes for users added through
 * SubscribeToUsers raise userOnlineStatusUpdated, and while Facebook login is active a disconnect
 * starts a new connection.
 */
using ExitGames.Client.Photon.Chat;
using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using TaldeVik.Configuration;
using Zenject;

namespace TaldeVik.Social
{
    /// <summary>
    /// Envelope sent as JSON for every private message; body holds a second JSON string with the
    /// payload, or an empty string when there is none.
    /// </summary>
    [Serializable]
    public class P2PMessage
    {
        public string toUserId;
        public string fromUserId;
        public string header;
        public string body;
    }

    public class P2PManager : IChatClientListener, IDisposable, IP2PClient
    {
        private ChatClient chatClient; //Photon chat client

        //Event that is fired whenever a user's online status updates
        public event Action<string, UserStatus> userOnlineStatusUpdated;

        //Disposables created here.
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

        //Observable that is executed when connected to the server
        private readonly Subject<Unit> connectedSubject = new Subject<Unit>();

        // Observable that is executed when a message is recevied
        private readonly Subject<P2PMessage> onMessageReceived = new Subject<P2PMessage>();

        [Inject] private UserManager userManager; //Manages the autheniticated users

        private readonly ApplicationState applicationState;

        /// <summary>
        /// Photon Chat only delivers callbacks when Service is called, so the EveryUpdate
        /// subscription calls it once per frame until Dispose clears the composite.
        /// </summary>
        public P2PManager(ApplicationState applicationState)
        {
            chatClient = new ChatClient(this); //Create photon chat client
            this.applicationState = applicationState;

            // Wait for configuration to become available
            applicationState.Settings
                    .Where(settings => settings != null)
                    .First()
                    .Subscribe(settings => { })
                    .AddTo(compositeDisposable);

            // Update the Photon network library on wherever a network update is available
            Observable.EveryUpdate().Subscribe(_ => { chatClient.Service(); }).AddTo(compositeDisposable);
        }

        public void Dispose()
        {
            // Disconnect is requested before the per-frame Service loop is disposed.
            chatClient.Disconnect();
            compositeDisposable.Dispose();
        }

        public string UserId { get { return chatClient.UserId; }}
        /// <summary>
        /// Connect the player to Photon Chat
        /// </summary>
        public void Connect(string userId)
        {
            // Fire-and-forget: First ends the subscription after the first connected signal, so no
            // result reaches the caller.
            ConnectAsync(userId).First().Subscribe();
        }

        /// <summary>
        /// Connect the local player to Photon Chat
        /// </summary>
        public IObservable<Unit> ConnectAsync(string userId)
        {
            // The early return needs this exact state and the same user id; in every other state a
            // new Connect call is made.
            if (chatClient.UserId == userId && chatClient.State == ChatState.ConnectedToFrontEnd)
            {
                Debug.Log("[P2PManager] Already connected as " + userId + ". Ignoring connection attempt.");
                return Observable.ReturnUnit(); // Already connected as the user.
            }

            Debug.Log("[P2PManager] Attempting to connect as " + userId);

            // Nothing connects until the result is subscribed. Every non-null settings value calls
            // Connect again while the subscription lasts, and connectedSubject emits on each
            // OnConnected, so a caller wanting one result takes First, as Connect does.
            return applicationState
                .Settings
                .Where(settings => settings != null)
                .Do(settings =>
                {
                    // The chat app id is also copied into PUN's shared server settings.
                    PhotonNetwork.PhotonServerSettings.ChatAppID = settings.photonChatAppID;
                    chatClient.Connect(settings.photonChatAppID, ConfigurationManager.BuildConfiguration.MultiplayerVersion, new AuthenticationValues(userId));
                })
                .SelectMany(settings => connectedSubject);
        }

        /// <summary>
        /// React to state changes from PhotonChat
        /// </summary>
        public void OnChatStateChange(ChatState state)
        {
            Debug.Log(state);
        }

        /// <summary>
        /// Channel callbacks are required by IChatClientListener; only private messages are handled
        /// here, so these bodies are empty.
        /// </summary>
        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {

        }

        public void OnSubscribed(string[] channels, bool[] results)
        {

        }

        public void OnUnsubscribed(string[] channels)
        {

        }

        public void Disconnect()
        {
            chatClient.Disconnect();
        }

        /// <summary>
        /// Photon ERROR and WARNING map to Unity's error and warning logs; every other level goes
        /// to Debug.Log.
        /// </summary>
        public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message)
        {
            if (level == ExitGames.Client.Photon.DebugLevel.ERROR)
            {
                Debug.LogError("[P2pManager]"+ message);
            }
            else if (level == ExitGames.Client.Photon.DebugLevel.WARNING)
            {
                Debug.LogWarning("[P2pManager]" + message);
            }
            else
            {
                Debug.Log("[P2pManager]" + message);
            }
        }

        /// <summary>
        /// Tells us the local user is connected
        /// </summary>
        public void OnConnected()
        {
            Debug.Log("[P2PManager] Connected as " + chatClient.UserId);
            // Pending ConnectAsync subscribers are released before the online status is published.
            connectedSubject.OnNext(Unit.Default);
            chatClient.SetOnlineStatus(ChatUserStatus.Online);
        }

        /// <summary>
        /// Happens whenever the local user disconnects from photon chat, this includes exiting the game
        /// </summary>
        public void OnDisconnected()
        {
            Debug.Log("[P2PManager] Disconnected from P2PManager");
            // While logged in with Facebook, any disconnect, including one from Disconnect(),
            // starts a new connection under the same user id.
            if (FB.IsLoggedIn)
            {
                Connect(chatClient.UserId);
            }
        }

        /// <summary>
        /// Happens whenever a message is Photon chat is received
        /// </summary>
        public void OnPrivateMessage(string sender, object message, string channelName)
        {
            // Photon Chat also delivers a sender's own private messages back to it; those are
            // dropped.
            if (sender == chatClient.UserId)
            {
                return; //Ignore messages from self
            }
            
            // The payload is cast to string and parsed outside the try block, so only exceptions
            // thrown by subscribers are caught below.
            var customMessage = JsonConvert.DeserializeObject<P2PMessage>((string) message);
            customMessage.fromUserId = sender;
            Debug.Log("[P2pManager] Received message form " + sender + ": " + customMessage.header);
            // A subscriber exception is logged here instead of propagating out into the chat
            // client's callback.
            try
            {
                onMessageReceived.OnNext(customMessage);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        public IObservable<P2PMessage> OnPrivateMessage()
        {
            return onMessageReceived;
        }

        /// <summary>
        /// The body is serialized before the envelope, so it is encoded twice: a body of 5 travels
        /// as the string "5" inside the envelope, and receivers deserialize body again into their
        /// own type.
        /// </summary>
        public void SendPrivateMessage<T>(string userId, string header, T body)
        {
            Debug.Log("[P2pManager] Sending message to user " + userId + ": " + header);
            var message = new P2PMessage
            {
                header = header,
                body = JsonConvert.SerializeObject(body)
            };
            chatClient.SendPrivateMessage(userId, JsonConvert.SerializeObject(message));
        }

        /// <summary>
        /// Header-only variant; body is an empty string rather than JSON.
        /// </summary>
        public void SendPrivateMessage(string userId, string header)
        {
            Debug.Log("Sending message to user " + userId + ": " + header);
            var message = new P2PMessage
            {
                header = header,
                body = String.Empty
            };
            chatClient.SendPrivateMessage(userId, JsonConvert.SerializeObject(message));
        }

        /// <summary>
        /// You user ids that you will want to subscribe to user status updates
        /// </summary>
        public void SubscribeToUsers(IEnumerable<string> userIds)
        {
            Debug.Log($"[P2PManager] Subscribing to users: [{userIds.ToCommaSeparateList()}]");
            // Registering the ids as friends is what makes the server send OnStatusUpdate for
            // them.
            chatClient.AddFriends(userIds.ToArray());
        }


        /// <summary>
        /// Gets called whenever a friend's status has updated
        /// </summary>
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
            Debug.Log("[P2pManager] Status: " + $"{user} is {(UserStatus) status}. Msg:{message}");
            if (userOnlineStatusUpdated != null)
            {
                // The Photon status integer is converted to UserStatus by numeric value.
                userOnlineStatusUpdated(user, (UserStatus) status);
            }
        }

    }
}
