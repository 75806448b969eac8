/*
 * Shows one other user in a social tab slot: their selfie, display name, icon color, social or
 * anonymous state, add-friend control and voice mute state. SubscribeToUser first clears the slot,
 * then stores the user ID and registers handlers for that ID on the profile and voice
 * broadcasters. Each handler updates its own part of the UI and reveals it when data arrives.
 * Clear removes those same handlers under the stored ID before setting it to null, so the ID has
 * to stay set until Unsubscribe has run.
 */
using LorraRex;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Social;

public class SocialTabPlayerView : MonoBehaviour
{
    [SerializeField] Text nameText = null;
    [SerializeField] RawImage image = null;
    [SerializeField] PlayerIcon playerIcon = null;
    [SerializeField] GameObject nameUIRoot = null;
    [SerializeField] GameObject selfieUIRoot = null;
    [SerializeField] GameObject iconRoot = null;
    [SerializeField] AddFriendComponent _addFriendComponent = null;
    [SerializeField] OtherUserVoiceMuteButton _muteButton = null;
    [SerializeField] OtherUserMuteStatusView _muteStatus = null;
    [Inject] ProfileManager profileManager = null;

    private bool isMuted;
    /// <summary>
    /// The texture assigned in the inspector, kept so it can be shown again when a user's selfie
    /// arrives as null.
    /// </summary>
    private Texture defaultSelfie;

    public string userID { get; private set; }
    /// <summary>
    /// A slot is in use exactly while userID is non-null; SocialTab gives a joining player the
    /// first slot where this is false.
    /// </summary>
    public bool isTaken {
        get {
            return userID != null;
        }
    }

    private void Awake()
    {
        // Captured before any selfie handler can replace the texture, so the original default is
        // kept.
        defaultSelfie = image.texture;
        iconRoot.SetActive(false);
        nameUIRoot.SetActive(false);
        selfieUIRoot.SetActive(false);
        _muteButton.Clear();
        _addFriendComponent.Clear();
    }

    public void Clear()
    {
        // Unsubscribe needs the previous userID to remove handlers registered under it, so it runs
        // before the ID is cleared, and it is skipped when no user was set.
        if(isTaken) {
            Unsubscribe();
        }

        userID = null;
        iconRoot.SetActive(false);
        nameUIRoot.SetActive(false);
        selfieUIRoot.SetActive(false);
        _muteButton.Clear();
        _addFriendComponent.Clear();
    }

    public void SubscribeToUser(string userID)
    {
        // Clearing first drops the previous occupant's subscriptions, so a reused slot never gets
        // data for two users at once.
        Clear();
        this.userID = userID;
        profileManager.selfieBroadcaster.SubscribeOther(userID, HandleNewSelfie);
        profileManager.displayNameBroadcaster.SubscribeOther(userID, HandleNewDisplayName);
        profileManager.customizationBroadcaster.SubscribeOther(userID, HandleNewCustomization);
        profileManager.socialBroadcaster.SubscribeOther(userID, HandleNewSocialData);
        // The local mute change and this user's voice status both go to the same handler, which
        // passes the status on together with this slot's userID.
        VoiceManager.userMutedLocallyBroadcaster.SubscribeMy(HandleMyVoiceStatus);
        VoiceManager.voiceStatusBroadcaster.SubscribeOther(userID, HandleMyVoiceStatus);
    }

    private void HandleNewSelfie(Texture selfie)
    {
        // A null selfie falls back to the default texture, and the selfie section is shown in
        // either case.
        if(selfie != null)
        {
            image.texture = selfie;
        }
        else
        {
            image.texture = defaultSelfie;
        }
        selfieUIRoot.SetActive(true);
    }

    private void HandleNewDisplayName(string displayName)
    {
        nameText.text = displayName;
        nameUIRoot.SetActive(true);
    }

    private void HandleNewCustomization(LivatarCustomizationData customizationData)
    {
        // White is used when no customization data arrives.
        Color color = Color.white;
        if(customizationData != null)
        {
            ColorUtility.TryParseHtmlString(customizationData.color, out color);
        }
        playerIcon.SetColor(color);
        iconRoot.SetActive(true);
    }

    private void HandleNewSocialData(SocialData socialData)
    {
        // Null social data leaves the icon and the friend control as they were.
        if(socialData != null)
        {
            if(socialData.IsConnected)
            {
                // A connected user shows their profile picture, and the friend control receives
                // their social ID.
                playerIcon.SetAsSocial(socialData.profilePicURL);

                if (_addFriendComponent != null)
                    _addFriendComponent.ReceiveFriendID(socialData.socialID);
                else
                    Debug.LogError("Add Friend Component is null: Please assign this compoent to "+ gameObject.name +" in the inspector.");
            }
            else
            {
                playerIcon.SetAsAnonymous();
                _addFriendComponent.SetAsAnonymous();
            }
        }
    }

        private void HandleMyVoiceStatus(VoiceStatus voiceStatus)
        {
            // Null statuses are ignored; otherwise the button and the status view each receive the
            // status along with the stored userID.
            if (voiceStatus != null)
            {
                _muteButton.Receive(voiceStatus, userID);
                _muteStatus.Receive(voiceStatus, userID);
            }
        }

    /// <summary>
    /// This must mirror SubscribeToUser, with the same handler methods and the same userID, or a
    /// registration stays active after the slot is cleared.
    /// </summary>
    private void Unsubscribe()
    {
        profileManager.selfieBroadcaster.UnsubscribeOther(userID, HandleNewSelfie);
        profileManager.displayNameBroadcaster.UnsubscribeOther(userID, HandleNewDisplayName);
        profileManager.customizationBroadcaster.UnsubscribeOther(userID, HandleNewCustomization);
        profileManager.socialBroadcaster.UnsubscribeOther(userID, HandleNewSocialData);
            VoiceManager.userMutedLocallyBroadcaster.UnsubscribeMy(HandleMyVoiceStatus);
            VoiceManager.voiceStatusBroadcaster.UnsubscribeOther(userID, HandleMyVoiceStatus);
            _addFriendComponent.Unsubscribe();
        }
}
