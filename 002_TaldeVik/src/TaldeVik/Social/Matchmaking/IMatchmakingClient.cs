/*
 * Puts the user in multiplayer rooms (PhotonMatchmakingClient): the current room state and the
 * other players in it, joining, creating or leaving a room, each answering with the new state, and
 * the players joining and leaving the room.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace TaldeVik.Social.Matchmaking
{
    public interface IMatchmakingClient
    {
        IReadOnlyReactiveProperty<State> RoomState { get; }
        IReadOnlyReactiveProperty<IEnumerable<PhotonPlayer>> PlayerList { get; }

        IObservable<State> JoinRoom(string roomId);
        IObservable<State> JoinRandomOrCreate(IMatchmakingParams matchmakingParams);
        IObservable<State> LeaveRoom();
        IObservable<State> CreateRoom(IMatchmakingParams matchmakingParams);

        IObservable<PhotonPlayer> OnPlayerJoined();
        IObservable<PhotonPlayer> OnPlayerLeft();
    }
}
