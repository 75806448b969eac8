/*
 * Drives a single add/remove-friend button for one user id, swapping which of three icons is shown
 * and what a click does. ReceiveFriendID stores the id, subscribes to user-change, logout and
 * refresh events, and calls Refresh. Refresh reads the cached user from UserManager and asks
 * SocialManager which action is allowed. Clicking add sends a request and greys the button out at
 * once; clicking remove opens a confirmation notification before unfriending. Unsubscribe, also
 * run on destroy, empties the id so later Refresh calls do nothing.
 */
using TaldeVik.Notifications;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
namespace TaldeVik.Social
{
    public class AddFriendComponent : MonoBehaviour
    {
        [SerializeField]
        private Button _vrButton;

        [SerializeField]
        private Image _addFriendImage;

        [SerializeField]
        private Image _removeFriendImage;

        [SerializeField]
        private Image _inactiveImage;

        [Inject]
        private UserManager userManager;

        [Inject]
        private SocialManager socialManager;

        /// <summary>
        /// Id of the user this button acts on; when it is empty or null, Refresh returns early and
        /// leaves the button untouched.
        /// </summary>
        private string _userId;

        /// <summary>
        /// Picks a state in this order: the local user's own entry is cleared, a pending
        /// relationship shows the inactive icon, add wins over remove when both are allowed, and
        /// anything else is cleared. If the id is not in the cache nothing changes, so the button
        /// keeps whatever state it had before.
        /// </summary>
        private void Refresh()
        {
            if (string.IsNullOrEmpty(_userId))
                return;

            TaldeVikUser taldeVikUser;
            //If the user in the cached LLUsers
            if (userManager.TryGetUser(_userId, out taldeVikUser))
            {
                // Current user, hide everything
                if (userManager.LocalUser != null && userManager.LocalUser.SocialData != null && userManager.LocalUser.SocialData.socialID == _userId)
                {
                    Clear();
                }
                // if the user is connected (Has userName from backend)
                else if (taldeVikUser != null && taldeVikUser.SocialData.IsConnected)
                {
                    if (taldeVikUser.Relationship == Relationship.Pending)
                    {
                        SetToInactiveState();
                    }
                    else
                        if (socialManager.CanSendFriendRequest(_userId))
                    {
                        _addFriendImage.gameObject.SetActive(true);
                        _removeFriendImage.gameObject.SetActive(false);
                        _inactiveImage.gameObject.SetActive(false);

                        // Listeners are removed first because Refresh runs on every matching
                        // event; without this, each refresh would stack another click handler on
                        // the same button.
                        _vrButton.onClick.RemoveAllListeners();
                        _vrButton.onClick.AddListener(() =>
                        {
                            SendFriendRequest();
                            // Greys the button right after sending, before any reply, so a second
                            // click cannot send another request.
                            SetToInactiveState();
                        });
                        _vrButton.interactable = true;
                    }
                    else if(socialManager.CanUnfriend(_userId))
                    {
                        _addFriendImage.gameObject.SetActive(false);
                        _removeFriendImage.gameObject.SetActive(true);
                        _inactiveImage.gameObject.SetActive(false);

                        _vrButton.onClick.RemoveAllListeners();
                        _vrButton.onClick.AddListener(() =>
                        {
                            // Unfriending waits on the confirmation dialog, so the button stays in
                            // its remove state after this click.
                            SendUnfriend();

                        });
                        _vrButton.interactable = true;
                    }
                    else
                    {
                        Clear();
                    }
                }
                else
                {
                    Clear();
                } 
            }
        }

        public void SetAsAnonymous()
        {
            Clear();
        }

        private void SetToInactiveState()
        {
            _addFriendImage.gameObject.SetActive(false);
            _removeFriendImage.gameObject.SetActive(false);
            _inactiveImage.gameObject.SetActive(true);
            _vrButton.onClick.RemoveAllListeners();
            _vrButton.interactable = false;
        }

        public void Clear()
        {
            _addFriendImage.gameObject.SetActive(false);
            _removeFriendImage.gameObject.SetActive(false);
            _inactiveImage.gameObject.SetActive(false);
            _vrButton.onClick.RemoveAllListeners();
            _vrButton.interactable = false;
        }

        public void ReceiveFriendID(string userID)
        {
            // Subscribes only when the id changes but always refreshes, so calling again with the
            // same id just redraws.
            if (_userId != userID)
            {
                _userId = userID;

                EventManager.AddListener<LLUserIdEventArgs>(Events.USER_PROPERTY_CHANGED, HandleUserPropertyChanged);
                EventManager.AddListener<System.EventArgs>(Events.USER_LOGGED_OUT_OF_FB, HandleFBLogOut);
                EventManager.AddListener<TaldeVikUserEventArgs>(Events.LL_USER_REFRESH, HandleUserRefresh);
            }

            Refresh();
        }

        private void SendFriendRequest()
        {
            socialManager.SendFriendRequest(_userId);
        }

        private void SendUnfriend()
        {
            //Show confirmation dialog
            var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
            notification.Title = LorraRex.LocManager.LocalizeString("P6HO7KEHEX");
            notification.Body = LorraRex.LocManager.LocalizeString("GUCPCN1MNN");
            notification.YesButton = new Notification.Button("Remove", () =>
            {
                socialManager.Unfriend(_userId);
            });
            notification.NoButton = new Notification.Button("Cancel", () =>
            {
                Debug.Log("Canceled");
            });
            notification.Show();
           
        }

        #region EventCallBacks

        private void HandleUserRefresh(object sender, System.EventArgs e)
        {
            Refresh();
        }
        private void HandleFBLogOut(object sender, System.EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Fires when a user is updated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleUserPropertyChanged(object sender, LLUserIdEventArgs e)
        {
            // USER_PROPERTY_CHANGED is raised for any user, so events for other ids are ignored
            // here.
            if (e.UserID == _userId)
            {
                Refresh();
            }
        }
        #endregion

        void OnDestroy()
        {
            Unsubscribe();
        }

        public void Unsubscribe()
        {
            // Emptying the id makes any refresh that still reaches this component return early.
            _userId = string.Empty;
            EventManager.RemoveListener<LLUserIdEventArgs>(Events.USER_PROPERTY_CHANGED, this.HandleUserPropertyChanged);
            EventManager.RemoveListener<System.EventArgs>(Events.USER_LOGGED_OUT_OF_FB, HandleFBLogOut);
            EventManager.RemoveListener<TaldeVikUserEventArgs>(Events.LL_USER_REFRESH, HandleUserRefresh);
        }
    }
}
