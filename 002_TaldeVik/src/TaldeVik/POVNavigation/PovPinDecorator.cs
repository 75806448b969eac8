/*
 * Places pooled point-of-view buttons around the headset for the current content video and marks
 * which remote players stand at each one. While the component is enabled, each non-null current
 * video clears the pins and looks up its calibration group. SetPins then spawns one button per pin
 * and wires its click to load the target view. The povInstances map from target view id to button
 * is the state shared by the player refresh and GetPovIconTransform. Photon callbacks rebuild the
 * player lists from each player's "pid" property.
 */
using System.Collections.Generic;
using TaldeVik.Data.Model;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using Photon;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.POVNavigation
{
    public class PovPinDecorator : PunBehaviour
    {
        [Inject]
        public IVrHeadset Headset;
        [Inject] private POVButtonUI.Pool povButtonPool = null;
        [Inject] private ICalibrationGroupRepository calibrationGroupRepository;
        [Inject] private EnvironmentProvider environmentProvider;


        /// <summary>
        /// Keyed by target view id. Target ids within one group must be distinct, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<string, POVButtonUI> povInstances = new Dictionary<string, POVButtonUI>();
        private string povEnteredContext = "PovIcon";

        void OnEnable()
        {
            // TakeUntilDisable ends this subscription when the component is disabled, and the next
            // OnEnable builds a new one. Null videos and null calibration groups are skipped.
            this.environmentProvider.CurrentContentVideo.Where(x => x != null).TakeUntilDisable(this)
                .Do(_ => ClearPOVPins())
                .SelectMany((currentVideo) =>
                {
                    return this.calibrationGroupRepository.FindForContent(currentVideo.ContentId, currentVideo.VideoId);
                })
                .Where(calibrationGroup => calibrationGroup != null)
                .Subscribe(SetPins);
        }

        void OnDisable()
        {
            ClearPOVPins();
        }

        /// <summary>
        /// Returns each button to the pool, which hides it and strips its listeners, then empties
        /// the map so no lookup reaches a despawned button.
        /// </summary>
        public void ClearPOVPins()
        {
            foreach (var povInstance in this.povInstances.Values)
            {
                this.povButtonPool.Despawn(povInstance);
            }
            this.povInstances.Clear();
        }

        public void SetPins(CalibrationGroup calibrationGroup)
        {
            // Clears first, so a direct call to SetPins replaces the pins instead of adding more.
            ClearPOVPins();
            ConfigurePOVPins(calibrationGroup.Pins);
            RefreshPlayerIcons();
            Resources.UnloadUnusedAssets();
        }

        private void ConfigurePOVPins(IEnumerable<SolveTor.GamePOVPin> pins)
        {
            foreach (SolveTor.GamePOVPin pin in pins)
            {
                // Puts the icon pin.distance units from the headset root along the pin's
                // direction. For example, direction (0,0,2) with distance 3 from root (0,1.6,0)
                // normalizes to (0,0,1) and gives (0,1.6,3).
                System.Func<Vector3, Vector3> newPosition = (direction) => Headset.Root.position + Vector3.Normalize(direction) * pin.distance;
                Vector3 position = pin.position;


                //Adjust for Camera height
                Vector3 povIconPosition = newPosition(position);
                // Points the icon's forward axis from the icon back toward the headset root.
                var povIconRotation = Quaternion.LookRotation(Headset.Root.position - povIconPosition);

                var iconInstance = this.povButtonPool.Spawn();
                iconInstance.transform.position = povIconPosition;
                iconInstance.transform.rotation = povIconRotation;

                // The lambda captures this iteration's pin, so each button loads its own target.
                iconInstance.button.onClick.AddListener(() =>
                {
                    environmentProvider.LoadContentVideo(pin.targetPOVID);
                });

                if(!string.IsNullOrEmpty(pin.iconURL))
                {
                    iconInstance.iconImage.SetImage(pin.iconURL);
                }

                povInstances.Add(pin.targetPOVID, iconInstance);

            }

            //load current players
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                // The local player is skipped, so the view lists only other players.
                if(player.IsLocal)
                {
                    continue;
                }
                // A player whose "pid" matches no pin's target id is not shown anywhere.
                if (player.CustomProperties.ContainsKey("pid"))
                {
                    var playerPlace = (string)player.CustomProperties["pid"];

                    if (povInstances.ContainsKey(playerPlace))
                    {
                        povInstances[playerPlace].playersAtPovView.Add(player.UserId);
                    }
                }
            }
        }

        public Transform GetPovIconTransform(string povid)
        {
            // Returns null when no pin targets that view id.
            if (!povInstances.ContainsKey(povid))
                return null;

            return povInstances[povid].transform;
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            RefreshPlayerIcons();
        }

        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            // Index 1 holds the changed properties. The refresh runs only when "pid" is among
            // them.
            var playerCustomProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
            if (!playerCustomProps.ContainsKey("pid"))
                return;

            RefreshPlayerIcons();
        }

        public override void OnLeftRoom()
        {
            RefreshPlayerIcons();
        }

        private void RefreshPlayerIcons()
        {
            // Each view is cleared before players are added, because Add does not check for
            // duplicates and stale entries would remain.
            foreach (KeyValuePair<string, POVButtonUI> instance in povInstances)
            {
                instance.Value.playersAtPovView.Clear();
            }

            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                if (player.IsLocal)
                {
                    continue;
                }
                if (player.CustomProperties.ContainsKey("pid"))
                {
                    var playerPlace = (string)player.CustomProperties["pid"];

                    if (povInstances.ContainsKey(playerPlace))
                    {
                        povInstances[playerPlace].playersAtPovView.Add(player.UserId);
                    }
                }
            }
        }
    }
}
