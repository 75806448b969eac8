/*
 * Tracks Photon game-room membership through reactive properties. Every join or create first
 * leaves any current room and waits for the lobby, then makes sure the master-server connection is
 * ready, then runs the injected room operation and stores its State and the other-player list. A
 * random join falls back to creating a room when it fails with MatchmakingJoinRandomFailed. PUN
 * callbacks keep PlayerList current and feed the player-joined and player-left streams, and a lost
 * connection resets RoomState. App ids are copied from the first non-null settings during Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CognitoSample.Player;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using Facebook.Unity;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using TaldeVik.Configuration;
using Zenject;

namespace TaldeVik.Social.Matchmaking
{
    public class PhotonMatchmakingClient : Photon.PunBehaviour, IMatchmakingClient
    {
        [Inject] private JoinRandomRoom.Factory joinRandomRoomFactory;
        [Inject] private CreateRoom.Factory createRoomFactory;
        [Inject] private JoinRoom.Factory joinRoomFactory;
        [Inject] private ApplicationState applicationState;

        /// <summary>
        /// Starts as a default State; LeaveRoom returns this current value when not in a room.
        /// </summary>
        private ReactiveProperty<State> roomState = new ReactiveProperty<State>(new State());
        public IReadOnlyReactiveProperty<State> RoomState
        {
            get { return roomState; }
        }

        /// <summary>
        /// Captured when the object is created; joins and PUN callbacks replace it with fresh
        /// PhotonNetwork.otherPlayers snapshots.
        /// </summary>
        private readonly ReactiveProperty<IEnumerable<PhotonPlayer>> playerList = new ReactiveProperty<IEnumerable<PhotonPlayer>>(PhotonNetwork.otherPlayers);
        public IReadOnlyReactiveProperty<IEnumerable<PhotonPlayer>> PlayerList
        {
            get { return playerList; }
        }

        private void Awake()
        {
            // Configure the photon settings when the configuration is available.
            applicationState
                .Settings
                .Where(settings => settings != null)
                .First()
                .Subscribe(settings =>
                {
                    PhotonNetwork.PhotonServerSettings.AppID = settings.photonNetworkAppID;
                    PhotonNetwork.PhotonServerSettings.VoiceAppID = settings.photonVoiceAppID;
                });
        }

        void Start()
        {
            // LeaveRoom waits for insideLobby, which this setting makes PUN reach again after
            // leaving a room.
            PhotonNetwork.autoJoinLobby = true; //Automatically join the lobby when connecting
        }

        public IObservable<State> JoinRoom(string roomId)
        {
            // LeaveRoom() runs at once, before subscription, so an existing room is left
            // immediately; the join waits for the lobby and a ready master connection.
            return PhotonRxExtensions.ConnectToMasterServer(LeaveRoom())
                .SelectMany(_ => joinRoomFactory.Create().Execute(roomId))
                .Do(state =>
                {
                    playerList.Value = PhotonNetwork.otherPlayers;
                    roomState.Value = state;
                });
        }

        public IObservable<State> JoinRandomOrCreate(IMatchmakingParams matchmakingParams)
        {
            return PhotonRxExtensions.ConnectToMasterServer(LeaveRoom())
                .SelectMany(_ => joinRandomRoomFactory.Create().Execute(matchmakingParams))
                .Catch((MatchmakingJoinRandomFailed ex) => createRoomFactory.Create().Execute(matchmakingParams))
                .Do(state =>
                {
                    playerList.Value = PhotonNetwork.otherPlayers;
                    roomState.Value = state;
                });
        }

        public IObservable<State> LeaveRoom()
        {
            if (!PhotonNetwork.inRoom)
            {
                return Observable.Return(roomState.Value);
            }

            PhotonNetwork.LeaveRoom();

            // Completes once the lobby is reached, then publishes an empty-room State; InRoom is
            // read live at that point.
            return Observable.FromCoroutine(WaitUntilInLobbyCoroutine)
                .Select(_ => new State
                {
                    InRoom = PhotonNetwork.inRoom,
                    MatchmakingParams = null,
                    PlayerCount = 0,
                    RoomType = RoomType.None
                })
                .Do(state => roomState.Value = state);
        }

        public IObservable<State> CreateRoom(IMatchmakingParams matchmakingParams)
        {
            // Only RoomState is set here; PlayerList is refreshed by the OnJoinedRoom callback.
            return PhotonRxExtensions.ConnectToMasterServer(LeaveRoom())
                .SelectMany(_ => createRoomFactory.Create().Execute(matchmakingParams))
                .Do(state => roomState.Value = state);
        }

        private readonly Subject<PhotonPlayer> onPlayerJoined = new Subject<PhotonPlayer>();
        public IObservable<PhotonPlayer> OnPlayerJoined()
        {
            return onPlayerJoined;
        }

        /// <summary>
        /// The list is refreshed before the event, so subscribers see the new player in PlayerList.
        /// </summary>
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            playerList.Value = PhotonNetwork.otherPlayers;
            onPlayerJoined.OnNext(newPlayer);
        }

        private readonly Subject<PhotonPlayer> onPlayerLeft = new Subject<PhotonPlayer>();
        public IObservable<PhotonPlayer> OnPlayerLeft()
        {
            return onPlayerLeft;
        }

        /// <summary>
        /// The list is refreshed before the event, so subscribers already see the player removed.
        /// </summary>
        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            playerList.Value = PhotonNetwork.otherPlayers;
            onPlayerLeft.OnNext(otherPlayer);
        }

        public override void OnJoinedRoom()
        {
            playerList.Value = PhotonNetwork.otherPlayers;
        }

        public override void OnLeftRoom()
        {
            playerList.Value = PhotonNetwork.otherPlayers;
        }

        public override void OnDisconnectedFromPhoton()
        {
            // Any loss of connection resets RoomState to not being in a room.
            roomState.Value = new State
            {
                InRoom = false,
                PlayerCount = 0,
                RoomId = null,
                RoomType = RoomType.None
            };
        }


        private IEnumerator WaitUntilInLobbyCoroutine()
        {
            while (!PhotonNetwork.insideLobby)
            {
                yield return null;
            }
        }

        private IEnumerator WaitUntilInRoomCoroutine()
        {
            while (!PhotonNetwork.inRoom)
            {
                yield return null;
            }
        }
    }

    public static class PhotonRxExtensions
    {
        /// <summary>
        /// For each source value, starts connecting only when not connected, then waits until PUN
        /// is ready; one Unit is emitted per source value.
        /// </summary>
        public static IObservable<Unit> ConnectToMasterServer<T>(this IObservable<T> source)
        {
            return source.SelectMany(_ =>
            {
                if (!PhotonNetwork.connected)
                {
                    //Start connection process
                    PhotonNetwork.ConnectUsingSettings(ConfigurationManager.BuildConfiguration.MultiplayerVersion);
                }

                return Observable.FromCoroutine(WaitUntilOnMasterClient);
            });
        }

        /// <summary>
        /// Polls once per frame until PUN reports connectedAndReady, with no time limit.
        /// </summary>
        private static IEnumerator WaitUntilOnMasterClient()
        {
            while (!PhotonNetwork.connectedAndReady)
            {
                yield return null;
            }
        }
    }
}
