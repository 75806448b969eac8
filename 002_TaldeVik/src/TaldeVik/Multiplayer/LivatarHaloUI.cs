/*
 * Shows one remote user's halo: an icon tinted with their livatar color or showing their social
 * picture, their display name and their mute status. Init must be called with the user ID before
 * anything updates. It subscribes to that user's profile broadcasters and to voice status, and
 * OnDestroy removes exactly those subscriptions.
 */
using TaldeVik.Multiplayer.Customization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Multiplayer
{
    public class LivatarHaloUI : MonoBehaviour
    {
        [SerializeField]
        private PlayerIcon _playerIcon = null;

        [SerializeField]
        private Text _nameText = null;

        [SerializeField]
        private OtherUserMuteStatusView _muteStatus = null;

        [Inject]
        ProfileManager profileManager;

        string userID;
        /// <summary>
        /// Guards OnDestroy so that an instance destroyed before Init does not unsubscribe with a
        /// null user ID.
        /// </summary>
        bool isInitialized = false;

        public void Init(string userID)
        {
            this.userID = userID;

            profileManager.customizationBroadcaster.SubscribeOther(userID, this.RefreshCustomization);
            profileManager.displayNameBroadcaster.SubscribeOther(userID, this.RefreshDisplayName);
            profileManager.socialBroadcaster.SubscribeOther(userID, this.RefreshSocialData);


            // subscribed to the local player's translation so we can know when they've unmuted
            VoiceManager.userMutedLocallyBroadcaster.SubscribeMy(this.HandleVoiceStatus);

            // subscribe to the voice status of the viewed user
            VoiceManager.voiceStatusBroadcaster.SubscribeOther(userID, this.HandleVoiceStatus);
            isInitialized = true;
        }
        void OnDestroy()
        {
            if (isInitialized)
            {
                profileManager.customizationBroadcaster.UnsubscribeOther(userID, this.RefreshCustomization);
                profileManager.displayNameBroadcaster.UnsubscribeOther(userID, this.RefreshDisplayName);
                profileManager.socialBroadcaster.UnsubscribeOther(userID, this.RefreshSocialData);

                VoiceManager.userMutedLocallyBroadcaster.UnsubscribeMy(this.HandleVoiceStatus);
                VoiceManager.voiceStatusBroadcaster.UnsubscribeOther(userID, this.HandleVoiceStatus);
            }
        }

        /// <summary>
        /// Ignores null data and colors that fail to parse, so the icon keeps its previous tint.
        /// </summary>
        private void RefreshCustomization(LivatarCustomizationData customizationData)
        {
            if (customizationData != null)
            {
                if (ColorUtility.TryParseHtmlString(customizationData.color, out Color color))
                {
                    _playerIcon.SetColor(color);
                }
            }
        }

        private void RefreshDisplayName(string displayName)
        {
            _nameText.text = displayName;
        }

        /// <summary>
        /// A null value leaves the icon unchanged. Otherwise, connected users show their profile
        /// picture and others show an anonymous icon.
        /// </summary>
        private void RefreshSocialData(SocialData socialData)
        {
            if (socialData != null)
            {
                if (socialData.IsConnected)
                {
                    _playerIcon.SetAsSocial(socialData.profilePicURL);
                }
                else
                {
                    _playerIcon.SetAsAnonymous();
                }
            }
        }

        /// <summary>
        /// Both voice subscriptions land here, and the status is always forwarded with the viewed
        /// user's ID, whichever broadcaster sent it.
        /// </summary>
        private void HandleVoiceStatus(VoiceStatus voiceStatus)
        {
            _muteStatus.Receive(voiceStatus, userID);
        }

        #region Zenject
        public class Factory : Factory<LivatarHaloUI>
        {
        }
        #endregion
    }
}
