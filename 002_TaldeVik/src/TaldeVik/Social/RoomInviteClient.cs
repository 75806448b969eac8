/*
 * Sends and receives room invitations as peer-to-peer private messages. The constructor subscribes
 * to incoming messages: invitations go to one subject, and replies are split into accepted and
 * rejected subjects by their Response text. Outgoing invites and replies stamp the local user id
 * as SenderId, so the receiver knows whom to answer.
 */
using System;
using UniRx;
using UnityEngine;

namespace TaldeVik.Social
{
    [Serializable]
    public class RoomInvitation
    {
        public string RoomId;
        public string SenderId;
    }

    [Serializable]
    public class RoomInviteResponse
    {
        public string SenderId;
        public string Response;
    }

    public class RoomInviteClient
    {
        private const string RoomInvite = "RI";
        /// <summary>
        /// Inside this class, RoomInviteResponse in an expression means this string constant. In
        /// type positions such as new and FromJson, it means the class of the same name.
        /// </summary>
        private const string RoomInviteResponse = "RIR";
        /// <summary>
        /// Replies are matched by exact text. A reply with any other Response value is dropped.
        /// </summary>
        private const string Rejected = "Reject";
        private const string Accepted = "Accept";

        private readonly IP2PClient p2pClient;

        private Subject<RoomInvitation> onRoomInviteReceived = new Subject<RoomInvitation>();
        private Subject<RoomInviteResponse> acceptedRoomInvites = new Subject<RoomInviteResponse>();
        private Subject<RoomInviteResponse> rejectedRoomInvites = new Subject<RoomInviteResponse>();

        public RoomInviteClient(IP2PClient p2pClient)
        {
            this.p2pClient = p2pClient;

            // The subscription handle is not kept, so the routing lasts as long as the message
            // source does.
            p2pClient.OnPrivateMessage().Do(message =>
            {
                if (message.header == RoomInvite)
                {
                    onRoomInviteReceived.OnNext(JsonUtility.FromJson<RoomInvitation>(message.body));
                }
                else if (message.header == RoomInviteResponse)
                {
                    var messageBody = JsonUtility.FromJson<RoomInviteResponse>(message.body);
                    if (messageBody.Response == Accepted)
                    {
                        acceptedRoomInvites.OnNext(messageBody);
                    }
                    else if (messageBody.Response == Rejected)
                    {
                        rejectedRoomInvites.OnNext(messageBody);
                    }
                }
            }).Subscribe();
        }

        public void Connect(string userId)
        {
            p2pClient.Connect(userId);
        }

        public IObservable<RoomInvitation> OnRoomInviteReceived()
        {
            return onRoomInviteReceived;
        }

        public IObservable<RoomInviteResponse> OnRoomInviteAccepted()
        {
            return acceptedRoomInvites;
        }

        public IObservable<RoomInviteResponse> OnRoomInviteRejected()
        {
            return rejectedRoomInvites;
        }

        public void SendRoomInvite(string userId, string roomId)
        {
            // The receiver answers to SenderId, so it must be the local user.
            var roomInvitation = new RoomInvitation
            {
                SenderId = p2pClient.UserId,
                RoomId = roomId
            };

            p2pClient.SendPrivateMessage(userId, RoomInvite, roomInvitation);
        }

        public void AcceptRoomInvite(RoomInvitation roomInvitation)
        {
            // The reply goes back to whoever sent the invitation.
            SendRoomInviteResponse(roomInvitation.SenderId, Accepted);
        }

        public void RejectRoomInvite(RoomInvitation roomInvitation)
        {
            SendRoomInviteResponse(roomInvitation.SenderId, Rejected);
        }

        private void SendRoomInviteResponse(string userId, string response)
        {
            var roomInviteResponse = new RoomInviteResponse
            {
                SenderId = p2pClient.UserId,
                Response = response
            };

            p2pClient.SendPrivateMessage(userId, RoomInviteResponse, roomInviteResponse);
        }
    }
}
