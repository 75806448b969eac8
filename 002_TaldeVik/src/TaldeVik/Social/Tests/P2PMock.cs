/*
 * Provides an in-memory IP2PClient for tests. Clients register themselves in a shared injected
 * P2PServer list. Sending a message looks up the first registered client whose userId field
 * matches the recipient and pushes the message onto that client's subject, so delivery is
 * synchronous. Disconnect and SubscribeToUsers do nothing, and the online-status event is never
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Social.Tests
{
    public class MockP2PClient : IP2PClient
    {
        /// <summary>
        /// Routing and the sender id use this field. The UserId property is set only by Connect.
        /// </summary>
        public string userId;

        public event Action<string, UserStatus> userOnlineStatusUpdated;

        [Inject]
        private P2PServer server;

        private Subject<P2PMessage> onMessageReceived =
            new Subject<P2PMessage>();

        public string UserId { get; private set; }

        public void Connect(string userId)
        {
            this.UserId = userId;
            // Registration happens when ConnectAsync is called, not when its result is subscribed.
            ConnectAsync(userId).First().Subscribe();
        }

        public void Disconnect()
        {
        }

        public IObservable<Unit> ConnectAsync(string userId = null)
        {
            // A null argument keeps the previously stored userId.
            if (userId != null)
            {
                this.userId = userId;
            }

            // Each call appends again, so repeated connects create duplicates, and routing uses
            // the first match.
            server.connectedClients.Add(this);

            return Observable.ReturnUnit();
        }

        public IObservable<P2PMessage> OnPrivateMessage()
        {
            return onMessageReceived;
        }

        public void SendPrivateMessage<T>(string userId, string header, T body)
        {
            var message = new P2PMessage
            {
                fromUserId = this.userId,
                toUserId = userId,
                body = JsonUtility.ToJson(body),
                header = header
            };
            SendPrivateMessage(message);
        }

        public void SendPrivateMessage(string userId, string header)
        {
            var message = new P2PMessage
            {
                fromUserId = this.userId,
                toUserId = userId,
                header = header
            };
            SendPrivateMessage(message);
        }

        public void SubscribeToUsers(IEnumerable<string> userIds)
        {
        }

        public void SendPrivateMessage(P2PMessage message)
        {
            // An unknown recipient is logged, and the message is dropped.
            var targetClient =
                server.connectedClients.FirstOrDefault(x => x.userId == message.toUserId);
            if (targetClient != null)
            {
                // Subscribers of the target run inside this call, before SendPrivateMessage
                // returns.
                targetClient.onMessageReceived.OnNext(message);
            }
            else
            {
                Debug.Log("Could not find target client");
            }
        }
    }

    public class P2PServer
    {
        public List<MockP2PClient> connectedClients =
            new List<MockP2PClient>();
    }
}
