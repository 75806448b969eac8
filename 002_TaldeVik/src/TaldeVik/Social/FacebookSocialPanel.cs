/*
 * Switches the social panel between a Facebook connect prompt and the friends list. Awake wires
 * the logout button and three events, then picks the first panel from the local user's connected
 * flag. A friends-list initialized event, or a refresh while Facebook is logged in, shows the
 * list, and a Facebook logout shows the prompt. The subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace TaldeVik.Social
{
    public class FacebookSocialPanel : MonoBehaviour
    {
        [Tooltip("The UI that allows the user to attempt to connect to facebook.")]
        [SerializeField]
        private Transform _connectPanel;

        [Tooltip("The UI that represents the user's list of friends.")]
        [SerializeField]
        private Transform _friendsListPanel;

        [SerializeField] Button logoutButton;

        [Inject] private UserManager userManager;
        [Inject] private SocialManager socialManager;

        private void Awake()
        {
            EventManager.AddListener<System.EventArgs>(Events.FRIENDSLIST_INITIALIZED, OnUserLoggedIn);
            EventManager.AddListener<System.EventArgs>(Events.USER_LOGGED_OUT_OF_FB, OnUserLoggedOut);
            EventManager.AddListener<TaldeVikUserEventArgs>(Events.LL_USER_REFRESH, HandleUserRefresh);

            // The panel does not change here; it switches only when the USER_LOGGED_OUT_OF_FB
            // handler runs.
            logoutButton.onClick.AddListener(() =>
            {
                FacebookAnalytics.facebookConnectionContext = "FriendsList";
                socialManager.LogOut();
            });

            InitPanel();
        }

        private void InitPanel()
        {
            // LocalUser is created in the UserManager constructor, so only its SocialData decides
            // the first panel.
            if (userManager.LocalUser.SocialData.IsConnected == true)
            {
                ShowFriendsList();
            }
            else
            {
                ShowConnectPanel();
            }
        }

        private void ShowConnectPanel()
        {
            _connectPanel.gameObject.SetActive(true);
            _friendsListPanel.gameObject.SetActive(false);
        }

        private void OnUserLoggedIn(object sender, System.EventArgs e)
        {
            ShowFriendsList();
        }

        private void HandleUserRefresh(object sender, System.EventArgs e)
        {

            // A refresh never switches back to the connect panel; only InitPanel and the logout
            // handler do that.
            if (Facebook.Unity.FB.IsLoggedIn == true)
            {
                ShowFriendsList();
            }
        }


        private void OnUserLoggedOut(object sender, System.EventArgs e)
        {
            ShowConnectPanel();
        }

        private void ShowFriendsList()
        {
            _friendsListPanel.gameObject.SetActive(true);
            _connectPanel.gameObject.SetActive(false);
        }

        private void ShowHeadsetMessage()
        {
            _connectPanel.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<System.EventArgs>(Events.FRIENDSLIST_INITIALIZED, OnUserLoggedIn);
            EventManager.RemoveListener<System.EventArgs>(Events.USER_LOGGED_OUT_OF_FB, OnUserLoggedOut);
            EventManager.RemoveListener<TaldeVikUserEventArgs>(Events.LL_USER_REFRESH, HandleUserRefresh);
        }
    }
}
