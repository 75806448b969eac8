/*
 * Joins one Photon room by id and reports the result through a subject that emits once. On
 * failure, the Photon error code picks the exception type. On success, the matchmaking params are
 * rebuilt from the room's "RT" and "GAME" custom properties. In both cases the subject is disposed
 * and the host object destroyed, so each instance handles a single join.
 */
using Photon;
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Social.Matchmaking
{
    public class JoinRoom : PunBehaviour, IDisposable
    {
        Subject<State> joinRoom = new Subject<State>();

        public class Factory : Factory<JoinRoom> { };

        public JoinRoom() { }

        public IObservable<State> Execute(string roomId)
        {
            PhotonNetwork.JoinRoom(roomId);
            return joinRoom;
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            try
            {
                // Element 0 is the Photon error code, and element 1 is its message.
                int errorCode = Convert.ToInt32(codeAndMsg[0]);
                string errorMessage = (string)codeAndMsg[1];
                Debug.LogError($"[JoinRoom] Join Room Error {errorCode}: {errorMessage}");
                // A full room and a peer that has already joined get their own exception types;
                // every other code becomes a plain MatchmakingException carrying Photon's message.
                if (errorCode == ErrorCode.GameFull)
                {
                    joinRoom.OnError(new RoomFullException("Could not join the room because it is full."));
                }
                else if (errorCode == ErrorCode.JoinFailedPeerAlreadyJoined)
                {
                    joinRoom.OnError(new AlreadyInRoomException("You are already in this room."));
                }
                else 
                {
                    joinRoom.OnError(new MatchmakingException(errorMessage));
                }
            }
            finally
            {
                Dispose();
            }
        }

        public override void OnJoinedRoom()
        {
            try
            {
                // If "RT" is missing or is not a RoomType name, the exception leaves before
                // OnNext, so subscribers get nothing; finally still disposes.
                var roomType = (RoomType)Enum.Parse(typeof(RoomType), PhotonNetwork.room.customProperties["RT"].ToString());
                joinRoom.OnNext(new State()
                {
                    InRoom = PhotonNetwork.inRoom,
                    MatchmakingParams = new ContentMatchmaking(roomType: roomType, contentId: PhotonNetwork.room.customProperties["GAME"].ToString()),
                    PlayerCount = PhotonNetwork.room.playerCount,
                    RoomId = PhotonNetwork.room.Name,
                    RoomType = roomType
                });
                joinRoom.OnCompleted();
            }
            finally
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            joinRoom?.Dispose();
            Destroy(this.gameObject);
        }
    }
}
