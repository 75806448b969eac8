/*
 * Performs one random-room join through Photon. Execute starts a join that is filtered by the
 * params' hashtable and returns a subject. The PUN callbacks then push a single State followed by
 * completion, or an error. Either way the subject is disposed and the host object destroyed, so
 * each instance serves exactly one attempt. Callers must subscribe at once, because a Subject does
 * not replay earlier notifications.
 */
using Photon;
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Social.Matchmaking
{
    public class JoinRandomRoom : PunBehaviour, IDisposable
    {
        private IMatchmakingParams matchmakingParams;
        private Subject<State> joinRandomRoom = new Subject<State>();

        public class Factory : Factory<JoinRandomRoom> { };

        public JoinRandomRoom() { }

        public IObservable<State> Execute(IMatchmakingParams matchmakingParams)
        {
            Debug.Log("JoinRandom");
            this.matchmakingParams = matchmakingParams;
            // Only rooms with a maximum of 4 players are matched, using serial matching in the
            // default lobby.
            PhotonNetwork.JoinRandomRoom(matchmakingParams.Hashtable, maxPlayers: 4, matchingType: MatchmakingMode.SerialMatching, typedLobby: TypedLobby.Default, sqlLobbyFilter: null, expectedUsers: null);
            return joinRandomRoom;
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            try
            {
                // Element 1 of the callback array holds the failure message; it becomes the
                // user-facing text.
                joinRandomRoom.OnError(new MatchmakingJoinRandomFailed((string)codeAndMsg[1]));
            }
            finally
            {
                // Disposal sits in finally, so the object is torn down even if a subscriber
                // throws.
                Dispose();
            }
        }

        public override void OnJoinedRoom()
        {
            try
            {
                // RoomType comes from the params used for the join, not from the room.
                joinRandomRoom.OnNext(new State() { InRoom = PhotonNetwork.inRoom, MatchmakingParams = matchmakingParams, RoomType = matchmakingParams.RoomType, PlayerCount = PhotonNetwork.room.PlayerCount, RoomId = PhotonNetwork.room.Name });
                joinRandomRoom.OnCompleted();
            }
            finally
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            joinRandomRoom?.Dispose();
            Destroy(this.gameObject);
        }
    }
}
