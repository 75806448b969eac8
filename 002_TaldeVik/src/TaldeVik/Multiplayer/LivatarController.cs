/*
 * Represents one player's avatar in a Photon room. On the owner's client it spawns the networked
 * voice controller and copies the local head pose onto itself each frame. On every other client it
 * builds a visual model, attaches a hologram shader controller, rebuilds the model when that
 * player's customization arrives, and places it in the seat named by the player's custom
 * properties. Seats are handed out by the master client, which answers RequestSeatRPC by writing
 * seat index and POV id into the owner's properties. Each client's property-change callback then
 * records the seat in LivatarManager.takenSeats and moves that avatar. OnDestroy tears down the
 * visuals and releases the seat.
 */
using System;
using Photon;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.POVNavigation;
using TaldeVik.Seating;
using TaldeVik.Utils;

namespace TaldeVik.Multiplayer
{
    /// <summary>
    /// PhotonView supplies ownership and RPCs. PhotonTransformView replicates the pose that the
    /// owner writes in Update.
    /// </summary>
    [RequireComponent(typeof(PhotonView), typeof(PhotonTransformView))]
    public class LivatarController : PunBehaviour
    {
        [SerializeField]
        GameObject hologramController;
        /// <summary>
        /// Searches the whole scene on every access for the speaker whose PhotonView has the same
        /// owner as this one, returning null when there is none; several methods read it more than
        /// once.
        /// </summary>
        PhotonVoiceSpeaker voiceSpeaker { get { return FindObjectsOfType<PhotonVoiceSpeaker>().FirstOrDefault(s => s.GetComponent<PhotonView>().ownerId == photonView.ownerId); } }

        [Inject] ProfileManager profileManager;
        [Inject] SeatingProvider seatingProvider;
        [Inject] PovPinDecorator povPinDecorator;
        [Inject] LivatarBuilder.Factory livatarBuilderFactory;
        [Inject] LivatarHaloUI.Factory livatarHaloFactory;
        
        /// <summary>
        /// Set only on the owner's instance through AddLocalController.
        /// </summary>
        Transform localController;
        /// <summary>
        /// Assigned only on remote instances, so model and seat movement do nothing on the owner's
        /// client.
        /// </summary>
        GameObject livatarVisualInstance;
        LivatarHaloUI livatarHaloUI;
        GameObject hologramControllerInstance;

        /// <summary>
        /// Stays null until the first customization is applied; the speaker, halo and look-vector
        /// code all check it first.
        /// </summary>
        ModelReferences livatarModelReferences;
        LivatarBuilder livatarBuilder;
        string userID;

        /// <summary>
        /// Short keys in the Photon player custom properties; a seat is applied only when both keys
        /// are present.
        /// </summary>
        public const string SeatIndexCustomPropertyKey = "sid";
        public const string PovIdCustomPropertyKey = "pid";

        // Use this for initialization
        void Start()
        {
            if (photonView.isMine)
            {
                // PhotonNetwork.Instantiate creates the voice controller on every client in the
                // room, owned by this player.
                PhotonNetwork.Instantiate("PhotonVoiceController", Vector3.zero, Quaternion.identity, 0);
            }
            else
            {
                livatarBuilder = livatarBuilderFactory.Create();
                // The new model is placed 3000 units below the origin until MoveModel parents it
                // to a seat.
                livatarBuilder.transform.position = Vector3.down * 3000f;
                livatarVisualInstance = livatarBuilder.gameObject;

                hologramControllerInstance = Instantiate(hologramController);

                var shaderController = hologramControllerInstance.GetComponent<AvatarShaderController>();
                livatarBuilder.shaderController = shaderController;
                //Init voice effect
                var voiceEffect = hologramControllerInstance.GetComponent<AvatarShaderVoiceEffect>();
                voiceEffect.Init(photonView.owner.UserId, shaderController);

                userID = photonView.owner.UserId;
                // ApplyCustomization is called for this owner's customization updates;
                // DeleteVisuals removes the same subscription.
                profileManager.customizationBroadcaster.SubscribeOther(userID, ApplyCustomization);

                var seatIndexFound = photonView.owner.CustomProperties.ContainsKey(SeatIndexCustomPropertyKey);
                var povIdFound = photonView.owner.CustomProperties.ContainsKey(PovIdCustomPropertyKey);
                // A seat set before this object started is read here; the change callback only
                // reports later changes.
                if (seatIndexFound && povIdFound)
                {
                    // The casts require the stored values to be an int and a string; any other
                    // type throws.
                    var seatIndex = (int)photonView.owner.CustomProperties[SeatIndexCustomPropertyKey];
                    var povId = (string)photonView.owner.CustomProperties[PovIdCustomPropertyKey];
                    UpdateVisual(seatIndex, povId);
                }
            }
        }

        public void AddLocalController(Transform newLocalController)
        {
            if (!photonView.isMine)
            {
                UnityEngine.Debug.LogError("You shouldn't add a local controller to a network-controlled LivatarController.");
            }
            else
            {
                localController = newLocalController;
            }
        }

        /// <summary>
        /// Called by LivatarManager to send an RPC to the master client to request a seatIndex.
        /// </summary>
        public void RequestSeat(string povId)
        {
            // Sent to every client together with the owner's id, but only the master client acts
            // on it.
            photonView.RPC("RequestSeatRPC", PhotonTargets.All, povId, photonView.ownerId);
        }

        [PunRPC]
        void RequestSeatRPC(string environmentId, int requestorId)
        {
            // Only the master decides, so seat choice rests on the master's copy of takenSeats.
            if (PhotonNetwork.isMasterClient)
            {
                if (LivatarManager.TryFindSeatIndexInSeatingArrangement(seatingProvider.SeatingArrangement, out var seatIndex))
                {
                    // The request counts only if it names the owner of this view.
                    if (photonView.ownerId == requestorId)
                    {
                        var player = photonView.owner;
                        var hashTable = new ExitGames.Client.Photon.Hashtable();
                        hashTable.Add(SeatIndexCustomPropertyKey, seatIndex);
                        hashTable.Add(PovIdCustomPropertyKey, environmentId);
                        // Setting player properties reaches every client, each of which handles it
                        // in OnPhotonPlayerPropertiesChanged.
                        player.SetCustomProperties(hashTable);
                    }
                }
            }
        }

        /// <summary>
        /// Every LivatarController in the scene receives each change. With three avatars present,
        /// the first removes the player's old entry and adds the new seat, and the next two remove
        /// and re-add that same entry, leaving one entry. The Add throws if a different player
        /// already holds that seat key.
        /// </summary>
        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            // if we are not in a room we have no business changing player properties
            if (!PhotonNetwork.inRoom)
                return;

            PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
            ExitGames.Client.Photon.Hashtable changedProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;

            var seatIndexFound = changedProps.ContainsKey(SeatIndexCustomPropertyKey);
            if (!seatIndexFound)
                return;

            var povIdFound = changedProps.ContainsKey(PovIdCustomPropertyKey);
            if (!povIdFound)
                return;

            var seatIndex = (int)changedProps[SeatIndexCustomPropertyKey];
            var povId = (string)changedProps[PovIdCustomPropertyKey];

            if (!IsValidSeatIndex(seatIndex))
                return;

            // Remove from the takenSeats dict, in case they already had a seat.
            LivatarManager.RemoveFromTakenSeatsById(player.ID);

            LivatarManager.takenSeats.Add(seatIndex.ToString(), player.ID);
            // Only the avatar belonging to the changed player moves.
            if (player.ID == photonView.ownerId)
            {
                UpdateVisual(seatIndex, povId);
            }
        }

        /// <summary>
        /// With 4 seats, the valid indices are 0 to 3; a null Seats array makes every index
        /// invalid.
        /// </summary>
        bool IsValidSeatIndex(int seatIndex)
        {
            var seats = seatingProvider.SeatingArrangement.Seats;
            return seats != null && seatIndex >= 0 && seatIndex < seats.Length;
        }

        void UpdateVisual(int seatIndex, string povId)
        {
            if (!IsValidSeatIndex(seatIndex))
            {
                UnityEngine.Debug.LogError($"[Multiplayer] Seat index {seatIndex} is not in the seating arrangement");
                return;
            }

            var seat = seatingProvider.SeatingArrangement.Seats[seatIndex];
            MoveModel(seat.transform);
            MoveSpeakerToMouth();
            if (voiceSpeaker != null && livatarModelReferences != null)
            {
                voiceSpeaker.transform.SetParent(livatarModelReferences.mouthPin);
                voiceSpeaker.transform.localPosition = Vector3.zero;
            }

            // The speaker's final placement comes from this step: parented to the POV icon for
            // povId when the decorator returns one, otherwise to this controller's transform.
            var povIconTransform = povPinDecorator.GetPovIconTransform(povId);
            if (povIconTransform != null)
            {
                MoveSpeaker(povIconTransform);
            }
            else
            {
                MoveSpeaker(this.transform);
            }


            // Only the local user should be centered.
            if (photonView.isMine)
            {
                seatingProvider.SeatingArrangement.CenterSeatInArrangement(seat);
            }
        }

        /// <summary>
        /// Destroys the model, the speaker matched to this owner, and the hologram instance, then
        /// drops the customization subscription when the owner has a user id.
        /// </summary>
        void DeleteVisuals()
        {
            if (livatarVisualInstance != null)
            {
                UnityEngine.Object.Destroy(livatarVisualInstance);
            }
            if (voiceSpeaker != null)
            {
                UnityEngine.Object.Destroy(voiceSpeaker.gameObject);
            }
            if (hologramControllerInstance != null)
            {
                Destroy(hologramControllerInstance);
            }
            if (!string.IsNullOrEmpty(photonView.owner?.UserId))
            {
                profileManager.customizationBroadcaster.UnsubscribeOther(photonView.owner.userId, ApplyCustomization);
            }
        }

        void MoveModel(Transform newTransform)
        {
            if (livatarVisualInstance != null)
            {
                livatarVisualInstance.transform.SetParent(newTransform);
                livatarVisualInstance.transform.localPosition = Vector3.zero;
                // The model is kept at 0.15 times unit scale inside the seat.
                livatarVisualInstance.transform.localScale = Vector3.one * 0.15f;

                // The coroutine moves the model away for one frame, then snaps it back to the seat
                // origin.
                StartCoroutine(SetLocationCoroutine());
            }
        }

        void MoveSpeaker(Transform newTransform)
        {
            if (voiceSpeaker != null)
            {
                // An inactive target does not become the parent; the speaker is left unparented
                // but still moved to the target's position.
                bool isNewParentActive = newTransform.gameObject.activeInHierarchy && newTransform.gameObject.activeSelf;
                voiceSpeaker.transform.SetParent(isNewParentActive ? newTransform : null);
                voiceSpeaker.transform.position = newTransform.position;
            }
        }

        void MoveSpeakerToMouth()
        {
            if (voiceSpeaker != null && livatarModelReferences != null)
            {
                var mouth = livatarModelReferences.mouthPin;
                MoveSpeaker(mouth);
            }
        }

        /// <summary>
        /// Creates the halo once and reuses it, reattaching it to the current model's halo pin
        /// after each rebuild.
        /// </summary>
        void RefreshHaloUI()
        {
            if (photonView.isMine)
            {
                // Don't display a halo above the local user
                return;
            }
            if(livatarModelReferences == null)
            {
                return;
            }

            if (livatarHaloUI == null)
            {
                livatarHaloUI = livatarHaloFactory.Create();
            }
            livatarHaloUI.transform.SetParent(livatarModelReferences.haloPin);
            livatarHaloUI.transform.Reset();
            livatarHaloUI.Init(photonView.owner.UserId);
        }

        IEnumerator SetLocationCoroutine()
        {
            var cameraTransform = Camera.main.transform;

            // For a camera at the origin facing +z with up +y, the model is placed at (0,-50,100).
            livatarVisualInstance.transform.position = cameraTransform.position + ((cameraTransform.forward * 100f) - (cameraTransform.up * 50f));

            yield return null;

            // The model may have been destroyed during the frame's wait, so it is checked again.
            if (livatarVisualInstance != null)
            {
                livatarVisualInstance.transform.localPosition = Vector3.zero;
            }
        }

        void Update()
        {
            if (localController != null)
            {
                // Only on the owner: the head pose drives this object, which PhotonTransformView
                // replicates.
                transform.rotation = localController.rotation;
                transform.position = localController.position;
            }

            if (livatarModelReferences != null && livatarModelReferences.animationController != null)
            {
                // Remote avatars receive their pose through the transform view, so their look
                // vector follows the remote head.
                livatarModelReferences.animationController.SetLookVector(transform.forward);
            }
        }
        
        private void ApplyCustomization(LivatarCustomizationData customizationData)
        {
            if (customizationData != null)
            {
                // Refresh rebuilds the model and returns fresh references, so the halo and speaker
                // are moved onto the new pins.
                livatarModelReferences = livatarBuilder.Refresh(customizationData);
                RefreshHaloUI();
                MoveSpeakerToMouth();
            }
        }

        void OnDestroy()
        {
            DeleteVisuals();
            // Frees this owner's seat so the master can assign it again.
            LivatarManager.RemoveFromTakenSeatsById(photonView.ownerId);
        }
    }
}
