// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat) on one machine: clients that connect
// in this process reach each other; private messages and friends' status changes are queued and
// handed to the listener on the next Service() call, as the real client does.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized,
        ConnectingToNameServer,
        ConnectedToNameServer,
        ConnectedToFrontEnd,
        Disconnected
    }

    public static class ChatUserStatus
    {
        public const int Offline = 0;
        public const int Online = 2;
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class ChatClient
    {
        static readonly List<ChatClient> connected = new List<ChatClient>();

        readonly IChatClientListener listener;
        readonly Queue<Action> pending = new Queue<Action>();
        readonly HashSet<string> friends = new HashSet<string>();
        int status = ChatUserStatus.Offline;

        static ChatClient()
        {
            UnityEngine.EngineLoop.ResetHooks += () => { lock (connected) connected.Clear(); };
        }

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
            State = ChatState.Uninitialized;
        }

        public string UserId { get; private set; }
        public string AppId { get; private set; }
        public string AppVersion { get; private set; }
        public ChatState State { get; private set; }

        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            AppId = appId;
            AppVersion = appVersion;
            UserId = authValues != null ? authValues.UserId : null;
            State = ChatState.ConnectingToNameServer;
            pending.Enqueue(() =>
            {
                lock (connected)
                {
                    if (!connected.Contains(this)) connected.Add(this);
                }
                SetState(ChatState.ConnectedToFrontEnd);
                listener.OnConnected();
            });
            return true;
        }

        /// <summary>Hands the queued results and messages to the listener.</summary>
        public void Service()
        {
            while (pending.Count > 0) pending.Dequeue()();
        }

        public void Disconnect()
        {
            bool wasConnected;
            lock (connected) wasConnected = connected.Remove(this);
            if (State == ChatState.Disconnected || State == ChatState.Uninitialized) return;
            if (wasConnected) SetOnlineStatus(ChatUserStatus.Offline);
            pending.Clear();
            SetState(ChatState.Disconnected);
            listener.OnDisconnected();
        }

        public bool SendPrivateMessage(string target, object message)
        {
            if (!CanChat || string.IsNullOrEmpty(target)) return false;
            foreach (var client in Others(c => c.UserId == target || c == this))
            {
                var sender = UserId;
                var channel = sender + ":" + target;
                client.pending.Enqueue(() => client.listener.OnPrivateMessage(sender, message, channel));
            }
            return true;
        }

        public bool SetOnlineStatus(int status)
        {
            if (!CanChat) return false;
            this.status = status;
            foreach (var client in Others(c => c != this && c.friends.Contains(UserId))) client.QueueStatus(this);
            return true;
        }

        public bool AddFriends(string[] friends)
        {
            if (!CanChat || friends == null) return false;
            foreach (var friend in friends) this.friends.Add(friend);
            foreach (var client in Others(c => c != this && this.friends.Contains(c.UserId))) QueueStatus(client);
            return true;
        }

        void QueueStatus(ChatClient of)
        {
            var user = of.UserId;
            var userStatus = of.status;
            pending.Enqueue(() => listener.OnStatusUpdate(user, userStatus, false, null));
        }

        void SetState(ChatState state)
        {
            State = state;
            listener.OnChatStateChange(state);
        }

        static List<ChatClient> Others(Predicate<ChatClient> match)
        {
            lock (connected) return connected.FindAll(match);
        }
    }
}
