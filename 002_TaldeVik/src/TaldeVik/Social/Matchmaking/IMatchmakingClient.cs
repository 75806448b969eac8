/*
 * Puts the user in multiplayer rooms (PhotonMatchmakingClient): the current room state, and
 * joining or creating a room, each answering with the new state.
 */
using System;
using UniRx;

namespace TaldeVik.Social.Matchmaking
{
    public interface IMatchmakingClient
    {
        IReadOnlyReactiveProperty<State> RoomState { get; }

        IObservable<State> JoinRoom(string roomId);
        IObservable<State> CreateRoom(IMatchmakingParams matchmakingParams);
    }
}
