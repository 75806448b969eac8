/*
 * Keeps the static record of taken seats shared by every LivatarController and spawns the local
 * player's networked avatar. When a new non-null environment appears, the record is cleared.
 * Whenever room state or environment changes and both are known, a multiplayer build inside a room
 * creates the avatar once and requests a seat for the current environment id. Otherwise the
 * headset is placed at the single-player seat. Static helpers pick the first free seat index and
 * release a player's seat.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using TaldeVik.Configuration;
using TaldeVik.Data;
using TaldeVik.Environment;
using TaldeVik.Seating;
using TaldeVik.Services.VrInput;
using TaldeVik.Social.Matchmaking;
using Zenject;

namespace TaldeVik.Multiplayer
{
    public class LivatarManager : MonoBehaviour
    {
        /// <summary>
        /// Keys = seatIndex as string, Values = userId
        /// </summary>
        public static Dictionary<string, int> takenSeats = new Dictionary<string, int>();

        [Inject] IVrHeadset headset;
        [Inject] EnvironmentProvider environmentProvider;
        [Inject] SeatingProvider seatingProvider;
        [Inject] IMatchmakingClient matchmakingClient;

        LivatarController playersLivatarController;

        void Start()
        {
            // Do performs the clear as a side effect; the empty Subscribe only keeps the stream
            // running until this object is destroyed.
            environmentProvider.CurrentContent
                               .Where(environment => environment != null)
                               .TakeUntilDestroy(this)
                               .Do(_ => takenSeats.Clear())
                               .Subscribe();

            // CombineLatest fires again whenever either input changes. For example, while in a
            // room, switching the environment from A to B clears the seats and sends a new request
            // for B.
            matchmakingClient.RoomState.Where(state => state != null)
                 .Select(state => state.InRoom)
                 .CombineLatest(environmentProvider.CurrentContent, (inRoom, env) => new { inRoom, env })
                 .Where(x => x.env != null)
                 .TakeUntilDestroy(this).Subscribe(
                x =>
                {
                    if (TaldeVik.Configuration.ConfigurationManager.BuildConfiguration.Multiplayer && x.inRoom)
                    {
                        // The avatar is created on the first in-room update only; later updates
                        // reuse it.
                        if (playersLivatarController == null)
                        {
                            CreateLivatar();
                        }
                        playersLivatarController.RequestSeat(x.env.id);
                    }
                    else
                    {
                        // Also reached when the build is single-player or the client has left the
                        // room.
                        SeatPlayerInSinglePlayer(seatingProvider.SeatingArrangement);
                    }
                });
        }

        void CreateLivatar()
        {
            var playerObject = PhotonNetwork.Instantiate("LivatarController", Vector3.zero, Quaternion.identity, 0);
            playersLivatarController = playerObject.GetComponent<LivatarController>();
            // The headset camera becomes the pose source that the avatar copies every frame.
            playersLivatarController.AddLocalController(headset.Camera.transform);
        }

        void SeatPlayerInSinglePlayer(SeatingArrangement seatingArrangement)
        {
            var seat = seatingArrangement.SinglePlayerSeat;
            seatingArrangement.CenterSeatInArrangement(seat);
            headset.Root.transform.position = seat.HeadPin.position;
            headset.Root.transform.rotation = seat.HeadPin.rotation;
        }

        /// <summary>
        /// Takes in a list of available seats and tries to seat the player in the first available seat. 
        /// </summary>
        /// <returns>true if successfully seats player, false if they could not be seated</returns>
        public static bool TryFindSeatIndexInSeatingArrangement(SeatingArrangement seatingArrangement, out int foundSeatIndex)
        {
            var success = false;
            foundSeatIndex = -1;
            // Indices are tried from 0 upward. With 4 seats and keys "0" and "2" taken, it returns
            // 1; with every seat taken it returns false and leaves foundSeatIndex at -1.
            for (int i = 0; i < seatingArrangement.Seats.Length; i++)
            {
                if (!takenSeats.ContainsKey(i.ToString()))
                {
                    foundSeatIndex = i;
                    success = true;
                    break;
                }
            }

            if (!success)
            {
                UnityEngine.Debug.LogError("[Multiplayer] Couldn't find seat in seating arrangement");
            }

            return success;
        }

        /// <summary>
        /// Takes in a userId and removes the associated seatIndex from the takenSeats dict.
        /// </summary>
        public static void RemoveFromTakenSeatsById(int id)
        {
            string removalKey = null;
            // Only the first entry holding the id is removed, and the loop breaks before the
            // removal, so the dictionary is not changed while it is being enumerated.
            foreach (KeyValuePair<string, int> entry in takenSeats)
            {
                if (entry.Value == id)
                {
                    removalKey = entry.Key;
                    break;
                }
            }
            if (removalKey != null)
            {
                takenSeats.Remove(removalKey);
            }
            else
            {
                UnityEngine.Debug.Log("couldn't find seat to delete");
            }
        }
    }
}
