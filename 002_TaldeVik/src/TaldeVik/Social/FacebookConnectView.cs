/*
 * Shows the Facebook connect prompt and keeps its text, button and loading spinner in step with
 * the login flow. A click calls SocialManager.Login after switching to either a look-up prompt or
 * a connecting message. Facebook and backend login events then move the view to connecting, or
 * back to the default prompt with an error notification. It also watches the active web view
 * through UniRx and restores the default prompt when that view hides while Facebook is still
 * logged out. Event subscriptions made in Awake are removed in OnDestroy.
 */
using TaldeVik.Notifications;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Social
{
    public class FacebookConnectView : MonoBehaviour
    {
        [SerializeField, Tooltip("The gaze vr button the user will interact with.")]
        private Button _connectButton;

        [SerializeField, Tooltip("The text UI.")]
        private Text _text;

        [SerializeField]
        private GameObject _loadingIndicator;

        [Inject]
        private WebViewProvider webViewProvider;

        [Inject]
        private SocialManager socialManager;

        /// <summary>
        /// How long the login error notifications stay on screen before closing by themselves.
        /// </summary>
        private readonly TimeSpan ErrorNotificationTimeout = TimeSpan.FromSeconds(20f);

        private void Awake()
        {
            EventManager.AddListener<FacebookLoginResponseEventArgs>(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, OnReceivedLoginResponseFromFacebook);
            EventManager.AddListener<EventArgs>(Events.USER_LOGGED_OUT_OF_FB, OnUserLoggedOut);
            EventManager.AddListener<EventArgs>(Events.RECEIVED_LOGIN_ERROR_FROM_BACKEND, OnReceivedLoginResponseFromBackend);

            SetToDefaultMessage();
            this._connectButton.onClick.AddListener(TryConnectToFacebook);

            // Switch follows only the IsActive stream of the newest non-null web view and drops
            // the previous one when it changes; TakeUntilDestroy ends the subscription together
            // with this component.
            this.webViewProvider.CurrentWebView.Where(currentWebView => currentWebView != null)
                    .Select(webView => webView.IsActive)
                    .Switch()
                    .Where(isVisible => !isVisible)
                    .TakeUntilDestroy(this)
                    .Subscribe(_ => {
                // When the web view is no longer visible, set to default message. This is mostly just for Profile login.
                if (!Facebook.Unity.FB.IsLoggedIn)
                {
                    this.SetToDefaultMessage();
                }
            });
        }

        private void TryConnectToFacebook()
        {
            // Outside magic window mode, a user who is not yet logged in is told to look up to log
            // in. Otherwise, including when already logged in, the connecting message is shown.
            if (!PlatformManager.IsMagicWindow() && !Facebook.Unity.FB.IsLoggedIn)
            {
                SetToLookUpToLoginMessage();
            }
            else
            {
                SetToConnectingMessage("<color=white>" + LorraRex.LocManager.LocalizeString("52USSBKSBF") + "</color>");
            }
            FacebookAnalytics.facebookConnectionContext = "FriendsList";
            socialManager.Login();
        }

        private void OnUserLoggedOut(object sender, EventArgs e)
        {
            SetToDefaultMessage();
        }

        private void OnReceivedLoginResponseFromFacebook(object sender, FacebookLoginResponseEventArgs e)
        {
            // Only a successful, uncancelled response with empty error text counts as connecting;
            // every other result takes the reset branch.
            if (e.IsSuccess && !e.Result.Cancelled && string.IsNullOrEmpty(e.Result.Error))
            {
                SetToConnectingMessage("<color=white>" + LorraRex.LocManager.LocalizeString("52USSBKSBF") + "</color>");
            }
            else
            {
                SetToDefaultMessage();
				// A user cancel resets the view silently, while failures and a missing result also
				// show the error notification.
				if(e.Result == null || !e.Result.Cancelled)
				{
					var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
					notification.Title = LorraRex.LocManager.LocalizeString("W95TRLL67P");
					notification.Body = LorraRex.LocManager.LocalizeString("ZSYSIOA7KT");
					notification.Show(ErrorNotificationTimeout);
				}
            }
        }

        /// <summary>
        /// Backend login errors always reset the prompt and show the same notification as a failed
        /// Facebook login.
        /// </summary>
        private void OnReceivedLoginResponseFromBackend(object sender, EventArgs e)
        {
            SetToDefaultMessage();
            var notification = new Notification(NotificationViewType.MainConsoleNotificationBar);
            notification.Title = LorraRex.LocManager.LocalizeString("W95TRLL67P");
            notification.Body = LorraRex.LocManager.LocalizeString("ZSYSIOA7KT");
            notification.Show(ErrorNotificationTimeout);
        }

        /// <summary>
        /// Of the states in this class, this is the only one that hides the loading indicator and
        /// re-enables the connect button.
        /// </summary>
        private void SetToDefaultMessage()
        {
            this._text.text = "<color=white>" + LorraRex.LocManager.LocalizeString("AEFAB7S676") + "</color>";
            this._connectButton.gameObject.SetActive(true);
            this._connectButton.Enable();
            this._loadingIndicator.gameObject.SetActive(false);
        }

        private void SetToTakeOffHeadsetMessage()
        {
            this._text.text = "<color=green>" + LorraRex.LocManager.LocalizeString("26CAU71CN2") + "</color>";
            this._connectButton.gameObject.SetActive(false);
            this._connectButton.Disable();
        }

        /// <summary>
        /// Leaves the loading indicator as it was.
        /// </summary>
        private void SetToLookUpToLoginMessage()
        {
            this._text.text = "<color=green>" + LorraRex.LocManager.LocalizeString("B8F4WAPBL1") + "</color>";
            this._connectButton.gameObject.SetActive(false);
            this._connectButton.Disable();
        }

        private void SetToConnectingMessage(string connectingMessage)
        {
            this._text.text = connectingMessage;
            this._connectButton.gameObject.SetActive(false);
            this._connectButton.Disable();
            this._loadingIndicator.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<FacebookLoginResponseEventArgs>(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, OnReceivedLoginResponseFromFacebook);
            EventManager.RemoveListener<EventArgs>(Events.USER_LOGGED_OUT_OF_FB, OnUserLoggedOut);
            EventManager.RemoveListener<EventArgs>(Events.RECEIVED_LOGIN_ERROR_FROM_BACKEND, OnReceivedLoginResponseFromBackend);
        }
    }
}
