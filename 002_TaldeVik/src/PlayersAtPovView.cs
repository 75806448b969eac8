/*
 * Shows up to three remote players at one point of view, in top, left and right slots. Add and
 * Remove edit a list of user ids, and each change lays the slots out again from that list. Each
 * slot subscribes to the profile broadcasters for its user's display name, social data and
 * customization colour. It unsubscribes when it is cleared or given another user. Clear empties
 * the list and every slot, and it runs on Awake and OnDestroy so that subscriptions do not outlive
 * the object.
 */
using System.Collections.Generic;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PlayersAtPovView : MonoBehaviour
{
    [SerializeField] private LivatarGUIElements _topGUI;
    [SerializeField] private LivatarGUIElements _leftGUI;
    [SerializeField] private LivatarGUIElements _rightGUI;

    [System.Serializable]
    class LivatarGUIElements
    {
        public PlayerIcon playerIcon;
        public Text playerName;
        [Inject] private ProfileManager profileManager;

        private string currentUserId;
        private bool initialized = false;

        /// <summary>
        /// Drops the previous user's handlers before subscribing. A second Init, for the same user
        /// or another one, therefore leaves one set of handlers and never a duplicate.
        /// </summary>
        public void Init(string userId)
        {
            if (initialized && !string.IsNullOrEmpty(currentUserId))
            {
                profileManager.displayNameBroadcaster.UnsubscribeOther(currentUserId, HandleDisplayNameChanged);
                profileManager.socialBroadcaster.UnsubscribeOther(currentUserId, HandleSocialData);
                profileManager.customizationBroadcaster.UnsubscribeOther(currentUserId, HandleCustomizationData);
            }
            initialized = true;
            currentUserId = userId;

            profileManager.displayNameBroadcaster
                .SubscribeOther(userId, HandleDisplayNameChanged);

            profileManager.socialBroadcaster
                .SubscribeOther(userId, HandleSocialData);

            profileManager.customizationBroadcaster
                .SubscribeOther(userId, HandleCustomizationData);
        }

        /// <summary>
        /// Blanks the icon and name every time, but unsubscribes only after an Init with a
        /// non-empty id. A repeated call only blanks the slot again.
        /// </summary>
        public void Clear()
        {
            playerIcon.Clear();
            playerName.text = string.Empty;

            if (initialized)
            {
                if (!string.IsNullOrEmpty(currentUserId))
                {
                    profileManager.displayNameBroadcaster.UnsubscribeOther(currentUserId, HandleDisplayNameChanged);
                    profileManager.socialBroadcaster.UnsubscribeOther(currentUserId, HandleSocialData);
                    profileManager.customizationBroadcaster.UnsubscribeOther(currentUserId, HandleCustomizationData);
                    currentUserId = string.Empty;
                }
                initialized = false;
            }

        }

        private void HandleDisplayNameChanged(string displayName)
        {
            playerName.text = displayName;
        }

        private void HandleSocialData(SocialData socialData)
        {
            // Null social data counts as not connected, so the icon falls back to anonymous.
            var isConnected = socialData != null && socialData.IsConnected;


            if (isConnected)
            {
                playerIcon.SetAsSocial(socialData.profilePicURL);
            }
            else
            {
                playerIcon.SetAsAnonymous();
            }
        }

        private void HandleCustomizationData(LivatarCustomizationData customizationData)
        {
            if (customizationData == null)
            {
                return;
            }
            UnityEngine.Color color;
            // Accepts HTML colour strings such as "#FF0000" or "red". An unparsable string leaves
            // the icon colour unchanged.
            if (ColorUtility.TryParseHtmlString(customizationData.color, out color))
            {
                playerIcon.SetColor(color);
            }
        }

    }

    private void Awake()
    {
        Clear();
    }

    /// <summary>
    /// Order decides the slot: one id goes to the top slot, and the first of two goes to the left
    /// slot.
    /// </summary>
    List<string> currentUserIds = new List<string>();

    public void Add(string userId)
    {
        // Duplicates are not checked, so adding the same id twice counts as two players.
        currentUserIds.Add(userId);
        SetProfiles(currentUserIds);
    }

    public void Remove(string userId)
    {
        // List.Remove drops only the first match. Removing an absent id just lays out the same
        // slots again.
        currentUserIds.Remove(userId);
        SetProfiles(currentUserIds);
    }

    /// <summary>
    /// A count above three matches no case, so every slot keeps its previous user.
    /// </summary>
    void SetProfiles(List<string> userIds)
    {
        //too complicated to set this up on an array at the moment
        switch (userIds.Count)
        {
            case 0:
                _topGUI.Clear();
                _leftGUI.Clear();
                _rightGUI.Clear();
                break;
            case 1: //TOP
                _topGUI.Init(userIds[0]);
                _leftGUI.Clear();
                _rightGUI.Clear();
                break;
            // For example, ids [a, b] clear the top slot, put a on the left and b on the right.
            case 2: //LR
                _topGUI.Clear();
                _leftGUI.Init(userIds[0]);
                _rightGUI.Init(userIds[1]);
                break;
            case 3: //TLR
                _topGUI.Init(userIds[0]);
                _leftGUI.Init(userIds[1]);
                _rightGUI.Init(userIds[2]);
                break;
        }
    }

    public void Clear()
    {
        currentUserIds.Clear();
        _topGUI.Clear();
        _leftGUI.Clear();
        _rightGUI.Clear();
    }

    public void OnDestroy()
    {
        Clear();
    }
}
