/*
 * Creates a Photon room and reports the outcome through an observable. Execute stores the
 * parameters, opens a new Subject and requests a room with a random GUID name. Photon then calls
 * either the failure callback, which pushes an error, or OnJoinedRoom, which pushes the room state
 * and completes. Both paths then dispose the component, so each instance serves one attempt.
 */
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TaldeVik.Social.Matchmaking
{
    /// <summary>
    /// Handles creating a matchmaking room for interacting with matchmaking service.
    /// </summary>
    public class CreateRoom : Photon.PunBehaviour, IDisposable
    {
        private const string DebugTag = "[CreateRoom]";

        private Subject<State> createRoom;

        private IMatchmakingParams matchmakingParams;
        
        public class Factory : Factory<CreateRoom> { }

        public IObservable<State> Execute(IMatchmakingParams matchmakingParams)
        {
            Debug.Log(string.Format("{0} Attempting to create a room...", DebugTag));

            this.matchmakingParams = matchmakingParams;
            // The Subject holds no earlier values, so callers must subscribe to the returned
            // observable before Photon's callback arrives.
            createRoom = new Subject<State>();
            
            // Rooms hold up to 4 players and appear in lobby listings only when public. Every
            // custom property key is also exposed to the lobby.
            var roomOptions = new RoomOptions()
            {
                IsOpen = true,
                PublishUserId = true,
                MaxPlayers = 4,
                IsVisible = matchmakingParams.RoomType == RoomType.Public,
                CustomRoomProperties = matchmakingParams.Hashtable,
                CustomRoomPropertiesForLobby = matchmakingParams.Hashtable.Keys.Select(x => x.ToString()).ToArray()
            };
            PhotonNetwork.CreateRoom(Guid.NewGuid().ToString(), roomOptions, TypedLobby.Default);

            return createRoom;
        }
        
        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            try
            {
                // Photon passes the return code and message as the first two array entries.
                var returnCode = Convert.ToInt32(codeAndMsg[0]);
                var debugMessage = (string) codeAndMsg[1];

                Debug.LogError(string.Format("{0} Failed to create a room: {1} {2}", DebugTag, returnCode, debugMessage));
                createRoom.OnError(new MatchmakingException(debugMessage));
            } 
            finally
            {
                // Runs even if reading the error arguments throws, so the object is still
                // disposed.
                Dispose();
            }
        }

        /// <summary>
        /// Photon callback.
        ///
        /// Every client also gets notified when joining a room that the local
        /// client joined the room.
        /// </summary>
        public override void OnJoinedRoom()
        {
            try
            {
                Debug.Log(string.Format("{0} Successfully created room!", DebugTag));

                // Emits one state snapshot read from PhotonNetwork after the room is joined, then
                // completes the stream.
                createRoom.OnNext(new State
                {
                    InRoom = PhotonNetwork.inRoom,
                    MatchmakingParams = matchmakingParams,
                    RoomType = matchmakingParams.RoomType,
                    PlayerCount = PhotonNetwork.room.PlayerCount,
                    RoomId = PhotonNetwork.room.Name
                });
                
                createRoom.OnCompleted();
            } 
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Disposes the Subject, if Execute has created one, and destroys the whole GameObject.
        /// </summary>
        public void Dispose()
        {
            createRoom?.Dispose();

            Destroy(gameObject);
        }
    }
}
