/*
 * Switches the social tab between a solo view and a room view according to the matchmaking room
 * state, and fills a fixed pool of SocialTabPlayerView slots with the other players. Buttons join
 * a public room, leave for the solo view, open a share flow, or request a random name. Start
 * connects the local player's profile and voice broadcasters to the local row, and routes
 * matchmaking join, leave and state events into the slots. OnDestroy removes those broadcaster and
 * event handlers and clears every slot. While a join is running, a loading view replaces both
 * panels until SetToRoomState runs again.
 */
using TaldeVik.Analytics;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Social;
using TaldeVik.Social.Matchmaking;
using LorraRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using EnvironmentProvider = TaldeVik.Environment.EnvironmentProvider;
using Sirenix.OdinInspector;

namespace TaldeVik.Multiplayer
{
    public class SocialTab : TabBase
    {
        [Header("Solo Room")]
        [SerializeField] CanvasGroup soloRoomRoot = null;
        [SerializeField] Button watchWithFansButton = null;

        [Header("Public Room")]
        [SerializeField] Button _joinNewFansButton;
        [SerializeField] private Button _watchSoloButton;

        [SerializeField] Button randomNameButton = null;
        [SerializeField] Text myNameText = null;
        [SerializeField] RawImage mySelfieImage = null;
        [SerializeField] PlayerIcon myUserIcon = null;

        [SerializeField] private LocalVoiceMuteButton _muteButton;
        [SerializeField] private LocalVoiceMuteStatusView _muteStatus;

        [SerializeField] CanvasGroup publicRoomRoot = null;
        /// <summary>
        /// A fixed pool: a joining player takes the first free slot, and a leaving player's slot is
        /// found by its stored userID.
        /// </summary>
        [SerializeField] SocialTabPlayerView[] otherPlayerViews = null;
        [SerializeField] GameObject loadingRoot = null;

        [Header("Tutorial")]
        [SerializeField] SocialTabTutorial socialTabTutorial = null;
        
        [SerializeField] private Button sharingButton;
        
        [SerializeField] private Sprite connectedBtnBorder;
        [SerializeField] private Image shareButtonBorder;
        
        [SerializeField] private Sprite loggedOutBtnBorder;
        
        [Inject] private SocialManager socialManager = null;
        [Inject] private IShareFlowStrategy shareFlowStrategy = null;
        [Inject] private ProfileManager profileManager = null;
        [Inject] private CustomizationManager customizationManager = null;
        [Inject] private EnvironmentProvider environmentProvider = null;
        [Inject] private IMatchmakingClient matchmakingClient = null;
        
        private const string WatchWithFansButtonContext = "WatchWithFansButton";

        private Dictionary<string, SocialTabPlayerView> playerViewMap = new Dictionary<string, SocialTabPlayerView>();

        /// <summary>
        /// Localized text passed to the share flow together with the invite URL.
        /// </summary>
        private string ShareDialog = LocManager.LocalizeString("NNHF7OBT47");
        
        private void Awake()
        {
            
            // SelectMany starts one join for each click, and TakeUntilDestroy ends the click
            // stream when the tab is destroyed.
            watchWithFansButton.OnClickAsObservable()
                .SelectMany(_ => JoinRoom(RoomType.Public, WatchWithFansButtonContext))
                .TakeUntilDestroy(this)
                .Subscribe();

            // Same join as the button above, but it records a different analytics context.
            _joinNewFansButton.OnClickAsObservable()
                .SelectMany(_ => JoinRoom(RoomType.Public, "JoinNewFansButton"))
                .TakeUntilDestroy(this)
                .Subscribe();

            // When the leave emits a state, all slots are cleared first, and then the panels
            // switch to match that state.
            _watchSoloButton.OnClickAsObservable()
                .SelectMany(_ => 
                matchmakingClient.LeaveRoom()
                    .TakeUntilDestroy(this)
                    .Do(state =>
                    {
                        foreach (var playerView in otherPlayerViews)
                        {
                            playerView.Clear();
                        }
                    })
                    .Do(SetToRoomState)
                )
                .Subscribe();
            
            sharingButton.onClick.AddListener(() =>
            {
                shareFlowStrategy.Execute(ShareDialog, socialManager.GetInviteURL());
                // The button is disabled for one frame and then re-enabled, so a second tap in the
                // same frame cannot start a second share flow.
                sharingButton.Disable();
                Observable.NextFrame().Subscribe(_ => sharingButton.Enable());
            });

        }

        private void HandleLoginResponseFromFacebook(object sender, FacebookLoginResponseEventArgs e)
        {
            // Only a successful login switches to the connected border; a failed login leaves the
            // current sprite.
            if (e.IsSuccess)
            {
                shareButtonBorder.sprite = connectedBtnBorder;
            }
        }

        private void HandleLogoutFromFacebook(object sender, EventArgs e)
        {
            shareButtonBorder.sprite = loggedOutBtnBorder;
        }
        
        private void Start()
        {
            
            // Applies the current room state right away, so the panels are correct before the
            // state first changes.
            SetToRoomState(matchmakingClient.RoomState.Value);
            
            randomNameButton.onClick.AddListener(() =>
            {
                // First takes one generated name and completes; that name is then published as the
                // local value on the random-name broadcaster.
                customizationManager.GenerateRandomName()
                    .First()
                    .Subscribe((randomName) =>
                    {
                        profileManager.randomNameBroadcaster.SetMyValue(randomName);
                    });
            });

            // These feed the local player's row and are removed in OnDestroy using the same
            // handler methods.
            profileManager.selfieBroadcaster.SubscribeMy(HandleNewSelfie);
            profileManager.displayNameBroadcaster.SubscribeMy(HandleNewDisplayName);
            profileManager.customizationBroadcaster.SubscribeMy(HandleNewCustomizationData);
            profileManager.socialBroadcaster.SubscribeMy(HandleNewSocialData);
            VoiceManager.voiceStatusBroadcaster.SubscribeMy(HandleNewVoiceStatus);
            
            matchmakingClient.OnPlayerJoined().TakeUntilDestroy(this)
                .Subscribe(player =>
                {
                    // The joining player's UserId becomes the slot's key, which OnPlayerLeft later
                    // matches on.
                    var playerView = otherPlayerViews.FirstOrDefault(x => !x.isTaken);
                    playerView.SubscribeToUser(player.UserId);
                });

            matchmakingClient.OnPlayerLeft().TakeUntilDestroy(this)
                .Subscribe(player =>
                {
                    var playerView = otherPlayerViews.FirstOrDefault(x => x.userID == player.UserId);
                    playerView.Clear();
                });

            matchmakingClient.RoomState.TakeUntilDestroy(this)
                .Do(state =>
                {
                    // On each room state, slots are filled in PlayerList order starting at 0. For
                    // example, with two listed players, slots 0 and 1 resubscribe and the rest are
                    // left untouched. SubscribeToUser clears a slot first, so running this again
                    // reassigns slots instead of stacking subscriptions.
                    var index = 0;
                    foreach (var player in matchmakingClient.PlayerList.Value)
                    {
                        otherPlayerViews[index].SubscribeToUser(player.UserId);
                        index++;
                    }
                })
                .Do(SetToRoomState)
                .Subscribe();
            
            EventManager.AddListener<FacebookLoginResponseEventArgs>(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, HandleLoginResponseFromFacebook);
            EventManager.AddListener<EventArgs>(Events.USER_LOGGED_OUT_OF_FB, HandleLogoutFromFacebook);

            // Another content leaves the room; the room's own content (which an accepted invite or a joined
            // friend loads after joining) keeps it.
            environmentProvider.CurrentContent
                .Where(content => content != null && content.id != matchmakingClient.RoomState.Value.GetContentId())
                .SelectMany(_ =>
                matchmakingClient.LeaveRoom()
                    .TakeUntilDestroy(this)
                    .Do(state =>
                    {
                        // Same clearing as the solo button, so no slot keeps subscriptions for
                        // players of the room that was left.
                        foreach (var playerView in otherPlayerViews)
                        {
                            playerView.Clear();
                        }
                    })
                    .Do(SetToRoomState)
                )
                .Subscribe();
        }

        private void OnDestroy()
        {
            profileManager.selfieBroadcaster.UnsubscribeMy(HandleNewSelfie);
            profileManager.displayNameBroadcaster.UnsubscribeMy(HandleNewDisplayName);
            profileManager.customizationBroadcaster.UnsubscribeMy(HandleNewCustomizationData);
            profileManager.socialBroadcaster.UnsubscribeMy(HandleNewSocialData);
            VoiceManager.voiceStatusBroadcaster.UnsubscribeMy(HandleNewVoiceStatus);

            // Clearing each slot also releases that slot's own broadcaster subscriptions.
            foreach (var playerView in otherPlayerViews)
            {
                playerView.Clear();
            }

            EventManager.RemoveListener<FacebookLoginResponseEventArgs>(Events.RECEIVED_LOGIN_RESPONSE_FROM_FB, HandleLoginResponseFromFacebook);
            EventManager.RemoveListener<EventArgs>(Events.USER_LOGGED_OUT_OF_FB, HandleLogoutFromFacebook);
        }

        private IObservable<Unit> JoinRoom(RoomType roomType, string context)
        {
            // The context string is recorded as both the exit and the entry context before the
            // join starts.
            GameAnalytics.GameExitedContext = context;
            GameAnalytics.GameEnteredContext = context;
            // Matches on the room type and the current content's id. Last holds back every
            // intermediate emission, so the caller gets a single Unit only when the join sequence
            // completes. DoOnSubscribe shows the loading view the moment the join is subscribed.
            return matchmakingClient.JoinRandomOrCreate(new ContentMatchmaking(roomType, environmentProvider.CurrentContent.Value.id))
                .Last()
                .DoOnSubscribe(()=>
                {
                    soloRoomRoot.gameObject.SetActive(false);
                    publicRoomRoot.gameObject.SetActive(false);
                    loadingRoot.SetActive(true);
                })
                .Select(_ => Unit.Default);
        }

        private void SetToRoomState(State state)
        {
            // Private and Public rooms both use the room panel, and any other room type shows the
            // solo panel. The loading view is hidden in every case, which ends the loading view
            // that JoinRoom showed.
            if (state.RoomType == RoomType.Private || state.RoomType == RoomType.Public)
            {
                soloRoomRoot.gameObject.SetActive(false);
                publicRoomRoot.gameObject.SetActive(true);
            }
            else
            {
                soloRoomRoot.gameObject.SetActive(true);
                publicRoomRoot.gameObject.SetActive(false);
            }

            loadingRoot.SetActive(false);
        }

        private void HandleNewDisplayName(string displayName)
        {
            myNameText.text = displayName;
        }

        private void HandleNewSelfie(Texture selfie)
        {
            mySelfieImage.texture = selfie;
        }

        private void HandleNewCustomizationData(LivatarCustomizationData customizationData)
        {
            // The icon color changes only when the color string parses; otherwise the previous
            // color stays.
            if (ColorUtility.TryParseHtmlString(customizationData.color, out Color color))
            {
                myUserIcon.SetColor(color);
            }
        }

        private void HandleNewSocialData(SocialData socialData)
        {
            // The random-name button appears only for anonymous users and is hidden once a social
            // account is connected.
            if (socialData.IsConnected)
            {
                randomNameButton.gameObject.SetActive(false);
                myUserIcon.SetAsSocial(socialData.profilePicURL);
            }
            else
            {
                randomNameButton.gameObject.SetActive(true);
                myUserIcon.SetAsAnonymous();
            }
        }

        private void HandleNewVoiceStatus(VoiceStatus myStatus)
        {
            // The local mute controls receive the status without a user ID, unlike the other
            // players' slots.
            _muteButton.Receive(myStatus);
            _muteStatus.Receive(myStatus);
        }
    }
}
