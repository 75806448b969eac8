/*
 * Private messages between players and friends' online status (P2PManager, over Photon Chat).
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace TaldeVik.Social
{
    public interface IP2PClient
    {
        event Action<string, UserStatus> userOnlineStatusUpdated;

        string UserId { get; }

        void Connect(string userId);
        IObservable<Unit> ConnectAsync(string userId);
        IObservable<P2PMessage> OnPrivateMessage();
        void SendPrivateMessage<T>(string userId, string header, T body);
        void SendPrivateMessage(string userId, string header);
        void SubscribeToUsers(IEnumerable<string> userIds);
    }
}
