/*
 * Handles room join requests and their answers as peer-to-peer private messages. Incoming messages
 * are routed by header into two subjects. Callers send a request carrying their own id, and the
 * host answers with a RoomJoinResponse that it fills in with the room id or an error.
 */
using System;
using UniRx;
using UnityEngine;

namespace TaldeVik.Social
{
    [Serializable]
    public class RoomJoinResponse
    {
        public string roomId;
        public string senderId;
        public bool isError;
        public string errorMessage;
    } 
    
    [Serializable]
    public class RoomJoinRequest
    {
        public string senderId;
    }

    public class RoomJoinClient
    {
        private const string JoinRequest = "JR";
        private const string JoinRequestResponse = "JRR";

        private readonly IP2PClient p2pClient;
        private readonly Subject<RoomJoinRequest> onJoinRequestReceived = new Subject<RoomJoinRequest>();
        private readonly Subject<RoomJoinResponse> joinRequestResponse = new Subject<RoomJoinResponse>();

        public RoomJoinClient(IP2PClient p2pClient)
        {
            this.p2pClient = p2pClient;
            // Unlike room invites, both kinds of message are forwarded without checking their
            // contents.
            p2pClient.OnPrivateMessage().Do(message =>
            {
                if (message.header == JoinRequest)
                {
                    onJoinRequestReceived.OnNext(JsonUtility.FromJson<RoomJoinRequest>(message.body));
                }
                else if (message.header == JoinRequestResponse)
                {
                    joinRequestResponse.OnNext(JsonUtility.FromJson<RoomJoinResponse>(message.body));
                }
            }).Subscribe();
        }

        public void Connect(string userId)
        {
            p2pClient.Connect(userId);
        }
        
        public IObservable<RoomJoinRequest> OnJoinRequestReceived()
        {
            return onJoinRequestReceived;
        }
        
        public IObservable<RoomJoinResponse> OnJoinRequestResponse()
        {
            return joinRequestResponse;
        }

        public void SendJoinRequest(string userId)
        {
            var message = new RoomJoinRequest();
            message.senderId = p2pClient.UserId;

            p2pClient.SendPrivateMessage(userId, JoinRequest, message);
        }

        public void SendJoinResponse(string userId, RoomJoinResponse response)
        {
            // The caller's response object is changed in place: senderId is overwritten with the
            // local user id before sending. The caller must already have set roomId, isError and
            // errorMessage.
            response.senderId = p2pClient.UserId;
            p2pClient.SendPrivateMessage(userId , JoinRequestResponse, response);
        }
    }
}
