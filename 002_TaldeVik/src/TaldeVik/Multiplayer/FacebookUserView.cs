/*
 * Shows one social user as a list row: avatar, display name, a status line, and action buttons
 * whose visibility follows the user's room invitation, friend request and connection state.
 * Receive stores the user and calls RefreshEverything, which looks the user up again in
 * UserManager by Id and rebuilds the description, buttons and images from that copy. Button clicks
 * call SocialManager and then refresh at once. USER_PROPERTY_CHANGED events for the same Id, and
 * every Photon player connect or disconnect, also trigger a refresh. The listeners added in Awake
 * are removed in OnDestroy.
 */
using System.Collections;
using TaldeVik.Analytics;
using TaldeVik.Core;
using TaldeVik.Notifications;
using TaldeVik.Social;
using LorraRex;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Multiplayer
{
	public class FacebookUserView : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("The placeholder for the avatar")]
		private URLImage _avatar = null;
		[SerializeField]
		[Tooltip("The text that displays the friend's first name and last initial.")]
		private Text _firstNameText = null;
		[SerializeField]
		[Tooltip("The text to describe the user's state.")]
		private Text _descriptionText = null;

		[Header("Buttons")]
		[SerializeField]
		[Tooltip("The VRButton that allows the user to invite a friend to their room.")]
		private Button _inviteButton = null;
		[SerializeField]
		[Tooltip("The object that will be shown when the invite is not currently available.")]
		private GameObject _inviteSentButton = null;
		[SerializeField]
		[Tooltip("An accept invite button. Works exactly the same as the join button but is displayed in a different context.")]
		private Button _acceptInvite = null;
		[SerializeField]
		[Tooltip("Button that allows you to reject a user.")]
		private Button _rejectInvite = null;
		[SerializeField]
		[Tooltip("The VRButton that allows the user to join the room associated with the friend.")]
		private Button _joinButton = null;
		[SerializeField]
		private Button _unfriendButton = null;
		[SerializeField]
		private Button _acceptFriendRequestButton = null;
		[SerializeField]
		private Button _rejectFriendRequestButton = null;
		[SerializeField]
		private Button _cancelFriendRequestButton = null;

		[SerializeField]
		[Tooltip("The image that is displayed when this user is online.")]
		private Image _isOnlineImage = null;
		[SerializeField]
		[Tooltip("The pending invitation image.")]
		private Image _invitePendingImage = null;
		[SerializeField]
		[Tooltip("The image that is displayed if this taldevik user is a facebook friend of the current user.")]
		private Image _isfbFriendImage = null;

		[SerializeField]
		private CanvasGroup _joinButtonCanvas = null;
		[SerializeField]
		private CanvasGroup _inviteButtonCanvas = null;

		[SerializeField]
		[Tooltip("The color of the name when this user is offline.")]
		private Color _offlineTextColor = Color.black;

		/// <summary>
		/// Stays null until Receive. RefreshDescriptionText checks for null, but
		/// RefreshButtonActiveStates and RefreshUserElements read _user.Id directly, so any new
		/// caller of RefreshEverything must check _user first, as the event handlers do.
		/// </summary>
		private TaldeVikUser _user = null;
		private Color _originalTextColor = Color.black;

		private bool _inviteButtonEnabled = true;

		[Inject] private UserManager userManager = null;
		[Inject] private SocialManager socialManager = null;

		private const string BlockedText = "Blocked";
		private const string FriendRequestText = "Friend Request";
		private const string RequestPendingText = "Request Pending";
		private const string RoomInvitePendingText = "Pending Invite";
		private const string OfflineStatusText = "Offline";
		private const string InRoomText = "In Room";
		private const string WatchingContentText = "Watching";
		private const string OnlineStatusText = "Online";
		private const string InviteSentText = "Invite Sent";

		// Functions
		private void Awake()
		{
			_originalTextColor = _firstNameText.color;

			// Runs before any user is known: every button and the pending-invite image are hidden
			// and the description is emptied, so a new row shows no actions.
			InitializeObjectActiveStatus();

			// For updating the user properties.
			EventManager.AddListener<LLUserIdEventArgs>
			(
				Events.USER_PROPERTY_CHANGED,
				HandleUserPropertyChanged
			);

			// The handler ignores which player changed; any connect or disconnect redraws the
			// whole row once a user is set.
			PhotonNetworkEventDispatcher.onPhotonPlayerDisconnected +=HandleOnPlayerStatusChanged;
			PhotonNetworkEventDispatcher.onPhotonPlayerConnected +=HandleOnPlayerStatusChanged;
			
			_rejectInvite.onClick.AddListener(
				() =>
				{
					TaldeVik.Analytics.AnalyticsManager.rejectRoomInviteContext = "FriendsList";
					socialManager.RejectRoomInvite(_user.RoomInvitation);
					// Every click handler refreshes right after its SocialManager call, so the row
					// re-reads UserManager immediately rather than waiting for a
					// USER_PROPERTY_CHANGED event.
					RefreshEverything();
				}
			);
			_joinButton.onClick.AddListener(
				() =>
				{

					GameAnalytics.GameEnteredContext = "JoinFriendButton";
					GameAnalytics.GameExitedContext = "JoinFriendButton";
					socialManager.JoinUser(_user.Id);
					RefreshEverything();

				}
			);
			_inviteButton.onClick.AddListener(
				() =>
				{
					GameAnalytics.GameEnteredContext = "InviteFriendButton";
					GameAnalytics.GameExitedContext = "InviteFriendButton";
					
					socialManager.SendRoomInvite(_user.Id);
					RefreshEverything();
				}
			);
			_acceptInvite.onClick.AddListener(
				() =>
				{
					GameAnalytics.GameEnteredContext = "AcceptInviteButton";
					GameAnalytics.GameExitedContext = "AcceptInviteButton";
					
					TaldeVik.Analytics.AnalyticsManager.acceptRoomInviteContext = "FriendsList";
					socialManager.AcceptRoomInvite(_user.RoomInvitation);
					RefreshEverything();
				}
			);
			_unfriendButton.onClick.AddListener(
				() =>
				{
					// Unfriending needs confirmation: socialManager.Unfriend runs only from the
					// notification's Yes button, while the RefreshEverything below runs as soon as
					// the notification is shown, before the user chooses.
					var notification = new TaldeVik.Notifications.Notification(NotificationViewType.MainConsoleNotificationBar);
					notification.Title = LorraRex.LocManager.LocalizeString("P6HO7KEHEX");
					notification.Body = LorraRex.LocManager.LocalizeString("GUCPCN1MNN");
					notification.YesButton = new Notification.Button
					(
						"Unfriend",
						() =>
						{
							socialManager.Unfriend(_user.Id);
						}
					);
					notification.NoButton = new Notification.Button
					(
						"Cancel",
						() =>
						{
							Debug.Log("Canceled");
						}
					);
					notification.Show();
					RefreshEverything();
				}
			);
			_acceptFriendRequestButton.onClick.AddListener(
				() =>
				{
					socialManager.AcceptFriendRequest(_user.Id);
					RefreshEverything();
				}
			);
			_rejectFriendRequestButton.onClick.AddListener(
				() =>
				{
					socialManager.RejectFriendRequest(_user.Id);
					RefreshEverything();
				}
			);
			_cancelFriendRequestButton.onClick.AddListener(
				() =>
				{
					socialManager.CancelFriendRequest(_user.Id);
					RefreshEverything();
				}
			);
		}

		private void OnDestroy()
		{
			// For updating the user properties.
			EventManager.RemoveListener<LLUserIdEventArgs>
			(
				Events.USER_PROPERTY_CHANGED,
				HandleUserPropertyChanged
			);
			PhotonNetworkEventDispatcher.onPhotonPlayerDisconnected -=HandleOnPlayerStatusChanged;
			PhotonNetworkEventDispatcher.onPhotonPlayerConnected -=HandleOnPlayerStatusChanged;
		}

		private void HandleOnPlayerStatusChanged(PhotonPlayer player)
		{
			if (_user == null)
			{
				return;
			}
			RefreshEverything();
		}

		private void RefreshEverything()
		{
			RefreshDescriptionText();
			RefreshButtonActiveStates();
			RefreshUserElements();
		}
		
		private void HandleUserPropertyChanged(object sender, LLUserIdEventArgs e)
		{
			// Every row receives every USER_PROPERTY_CHANGED event; only the row whose user Id
			// matches the event's UserID refreshes, and a null event or an unset user is ignored.
			if (e != null && _user != null && _user.Id == e.UserID)
			{
				RefreshEverything();
			}
		}

		/// <summary>
		/// Decides visibility from the UserManager copy of the user; if TryGetUser fails, every
		/// button keeps its previous state. A room invitation shows accept and reject invite and
		/// hides unfriend, join and invite. A pending request shows accept and reject when
		/// IsFriendRequestSender is true, or cancel otherwise. With neither pending, a connected
		/// user gets join plus invite, or join plus invite-sent once UserAlreadyInvitedToRoom is
		/// true.
		/// </summary>
		private void RefreshButtonActiveStates()
		{
			TaldeVikUser retrievedUser;
			if (userManager.TryGetUser(_user.Id, out retrievedUser))
			{
				bool roomInvitePending = retrievedUser.RoomInvitation != null;
				bool friendRequestPending = retrievedUser.Relationship == Relationship.Pending;
				bool isFriendRequestSender = socialManager.IsFriendRequestSender(_user.Id);
				bool connected = retrievedUser.SocialData.IsConnected; 

				_acceptInvite.gameObject.SetActive(roomInvitePending);
				_rejectInvite.gameObject.SetActive(roomInvitePending);
				_acceptFriendRequestButton.gameObject.SetActive(friendRequestPending && isFriendRequestSender);
				_rejectFriendRequestButton.gameObject.SetActive(friendRequestPending && isFriendRequestSender); 
				_cancelFriendRequestButton.gameObject.SetActive(friendRequestPending && !isFriendRequestSender);
				// Unfriend is hidden while any invite or request is pending, even when CanUnfriend
				// allows it, so such rows show only the pending actions.
				_unfriendButton.gameObject.SetActive(socialManager.CanUnfriend(_user.Id) && !roomInvitePending && !friendRequestPending);
				_joinButton.gameObject.SetActive(connected && !friendRequestPending && !roomInvitePending); 
				bool alreadyInvited = socialManager.UserAlreadyInvitedToRoom(_user.Id);
				_inviteButton.gameObject.SetActive(connected && !friendRequestPending && !roomInvitePending && !alreadyInvited);
				_inviteSentButton.gameObject.SetActive(connected && !friendRequestPending && !roomInvitePending && alreadyInvited);
			}
		}

		private void RefreshUserElements()
		{
			TaldeVikUser retrievedUser;
			if (userManager.TryGetUser(_user.Id, out retrievedUser))
			{
				// Name and badges are redrawn only when TryGetUser finds the user.
				_isOnlineImage.gameObject.SetActive(retrievedUser.SocialData.IsConnected);
				_isfbFriendImage.gameObject.SetActive(retrievedUser.IsFacebookFriend);
				TextUtils.SetText(_firstNameText, retrievedUser.SocialData.displayName);

				// With a null or empty URL the avatar is not touched, so it keeps whatever image
				// it showed before, and an error is logged.
				if (!string.IsNullOrEmpty(retrievedUser.SocialData.profilePicURL))
				{
					_avatar.SetImage(retrievedUser.SocialData.profilePicURL);	
				} else {
					Debug.LogError("SocialData.profileURL is NULL");
				}
			}
		}

		// Hide all buttons on the object. Should run on instance creation.
		private void HideAllButtons()
		{
			_acceptInvite.gameObject.SetActive(false);
			_rejectInvite.gameObject.SetActive(false);
			_joinButton.gameObject.SetActive(false);
			_inviteButton.gameObject.SetActive(false);
			_inviteSentButton.gameObject.SetActive(false);
			_acceptFriendRequestButton.gameObject.SetActive(false);
			_rejectFriendRequestButton.gameObject.SetActive(false);
			_unfriendButton.gameObject.SetActive(false);
			_cancelFriendRequestButton.gameObject.SetActive(false);
		}

		private void InitializeObjectActiveStatus()
		{
			HideAllButtons();
			RefreshDescriptionText();
			
			_invitePendingImage.gameObject.SetActive(false);
		}

		private IEnumerator DisableInviteButton(float seconds)
		{
			_inviteButtonEnabled = false;
			yield return new WaitForSeconds(seconds);
			_inviteButtonEnabled = true;
		}
		
		/// <summary>
		/// Entry point for each row: replaces the shown user and redraws the description, buttons,
		/// name, badges and avatar for it.
		/// </summary>
		public void Receive(TaldeVikUser item)
		{
			_user = item;
			RefreshEverything();
		}

		// Manage the description text on the instance.
		private void RefreshDescriptionText()
		{
			// Checks run in priority order and the first match wins: pending friend request, then
			// room invitation, then offline, then already invited, then online. For example, a
			// user with both a pending request and a room invitation shows only the friend request
			// text, yellow if IsFriendRequestSender is true and orange otherwise. The offline text
			// is left uncoloured, and if TryGetUser fails the previous text stays.
			if (_user != null)
			{
				TaldeVikUser retrievedUser;
				if (userManager.TryGetUser(_user.Id, out retrievedUser))
				{

					if (retrievedUser.Relationship == Relationship.Pending)
					{
						if (socialManager.IsFriendRequestSender(_user.Id))
						{
							_descriptionText.text = StringUtils.Colorize(FriendRequestText, Color.yellow); 
						}
						else
						{
							_descriptionText.text = StringUtils.Colorize(RequestPendingText, TaldeVikColor.Orange);
						}
					} else if (retrievedUser.RoomInvitation != null)
					{
						_descriptionText.text = StringUtils.Colorize(RoomInvitePendingText, Color.yellow);
					}
					else if (!retrievedUser.SocialData.IsConnected)
					{
						_descriptionText.text = OfflineStatusText;
					}
					else if (socialManager.UserAlreadyInvitedToRoom(_user.Id))
					{
						_descriptionText.text = StringUtils.Colorize(InviteSentText, Color.green);
					}					
					else if (retrievedUser.SocialData.IsConnected)
					{
						_descriptionText.text = StringUtils.Colorize(OnlineStatusText, Color.green);
					}
					else
					{
						_descriptionText.text = string.Empty;
					}
				}
			}
			else
			{
				// With no user set, the status line is cleared.
				_descriptionText.text = string.Empty;
			}
		}
	}
}
