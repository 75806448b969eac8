/*
 * Shows one player slot on the fullscreen UI: the name, a profile picture or a tinted default
 * icon, a mute toggle and a selection popup. Slot 0 always shows the local player. Higher slots
 * show remote players in room order and are rebuilt whenever players connect or disconnect, or the
 * room is joined or left. Each rebuild calls Clear and then defers Init by one frame. Init
 * subscribes to the profile, voice and selection streams and wires the buttons, and the next Clear
 * undoes everything Init added.
 */
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.States;
using TaldeVik.Core;
using Redux;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Fullscreen
{
    public class FullscreenPlayerView : MonoBehaviour
    {
        [SerializeField]
        private int slotIndex;

        [SerializeField]
        private GameObject root;

        [SerializeField]
        private Text nameText;

        [SerializeField]
        private URLImage profileImage;

        [SerializeField]
        private Image defaultIcon;

        [SerializeField]
        private GameObject selectionPopupRoot;

        [SerializeField]
        private Button iconButton;

        [SerializeField]
        private Button muteButton;

        [SerializeField]
        private Button unMuteButton;

        [SerializeField]
        private CanvasGroup buttonFaderGroup;

        [Inject]
        private TaldeVik.Multiplayer.Customization.ProfileManager profileManager;

        [Inject]
        Store store;

        [Inject]
        FullscreenUIState fullscreenUIState;

        [Inject]
        ScreenState screenState;

        const int LocalPlayerID = 0;

        /// <summary>
        /// Holds Init's subscriptions and any pending deferred Init; Clear disposes and empties it,
        /// so a rebuild cancels an Init that has not run yet.
        /// </summary>
        List<IDisposable> disposables = new List<IDisposable>();

        void Awake()
        {
            Clear();


            // Only remote slots follow player connect, disconnect and room-leave events; OnDestroy
            // must remove exactly the same handlers.
            if (slotIndex == LocalPlayerID)
            {
                SafeInit(string.Empty, true);
            }
            else
            {
                PhotonNetworkEventDispatcher.onLeftRoom += RefreshIcon;
                PhotonNetworkEventDispatcher.onPhotonPlayerConnected += OnPlayerChanged;
                PhotonNetworkEventDispatcher.onPhotonPlayerDisconnected += OnPlayerChanged;
            }

            PhotonNetworkEventDispatcher.onJoinedRoom += RefreshIcon;
        }

        void OnDestroy()
        {
            if (slotIndex != LocalPlayerID)
            {
                PhotonNetworkEventDispatcher.onLeftRoom -= RefreshIcon;
                PhotonNetworkEventDispatcher.onPhotonPlayerConnected -= OnPlayerChanged;
                PhotonNetworkEventDispatcher.onPhotonPlayerDisconnected -= OnPlayerChanged;
            }

            PhotonNetworkEventDispatcher.onJoinedRoom -= RefreshIcon;
        }

        /// <summary>
        /// Generic so one method serves both connect and disconnect events; the player argument is
        /// ignored and the whole slot is rebuilt.
        /// </summary>
        private void OnPlayerChanged<T>(T player)
        {
            RefreshIcon();
        }

        private void RefreshIcon()
        {
            Clear();

            if (slotIndex == LocalPlayerID)
            {  
                SafeInit(string.Empty, true);
            }
            else
            {
                // Remote slots are numbered from 1 in playerList order, with the local player
                // skipped. Example: the list [local, B, C] gives slot 1 = B and slot 2 = C; with
                // only B present, slot 2 stays cleared and hidden.
                int currentIndex = 1;

                foreach (var player in PhotonNetwork.playerList)
                {
                    if (player.IsLocal)
                    {
                        continue;
                    }

                    if (currentIndex == slotIndex)
                    {
                        SafeInit(player.UserId);
                        break;
                    }

                    currentIndex++;
                }
            }
        }

        void SafeInit(string userID, bool isMine = false)
        {
            // Runs Init once, on the first Update after this call, and not at all if the object is
            // destroyed first; the subscription is stored so Clear can cancel it.
            disposables.Add(Observable.EveryUpdate().TakeUntilDestroy(this).First().Subscribe(_ => Init(userID, isMine)));
        }

        void Init(string userID, bool isMine = false)
        {
            var screenStateObserver = screenState.IsFullscreen.TakeUntilDestroy(this);
            var socialPropertyObserver = profileManager.socialBroadcaster.ToObservable(userID, isMine).TakeUntilDestroy(this);
            var customizationObserver = profileManager.customizationBroadcaster.ToObservable(userID, isMine).TakeUntilDestroy(this);
            var nameObserver = profileManager.displayNameBroadcaster.ToObservable(userID, isMine).TakeUntilDestroy(this);
            var iconSelectedObserver = fullscreenUIState.PlayerIconSelected;

            IObservable<bool> muteButtonObserver;
            // Both voice streams serve only as change triggers; the shown value is read back from
            // VoiceManager. True means muted, which shows the unmute button and hides the mute
            // button.
            if (isMine)
            {
                muteButtonObserver = VoiceManager.voiceStatusBroadcaster.ToObservable(userID, isMine)
                                        .CombineLatest(VoiceManager.userMutedLocallyBroadcaster.ToObservable(userID, isMine), (_, __) => VoiceManager.GetMutedMy())
                                        .TakeUntilDestroy(this);
            }
            else
            {
                muteButtonObserver = VoiceManager.voiceStatusBroadcaster.ToObservable(userID, false)
                                        .CombineLatest(VoiceManager.userMutedLocallyBroadcaster.ToObservable(userID, true), (_, __) => VoiceManager.GetOtherUserMuted(userID))
                                        .TakeUntilDestroy(this);
            }

            // The customization colour string is parsed as an HTML colour and tints the default
            // icon.
            disposables.Add(customizationObserver.Select(data =>
            {
                var resultColor = Color.white;

                ColorUtility.TryParseHtmlString(data.color, out resultColor);

                return resultColor;
            }).Subscribe(color => defaultIcon.color = color));

            disposables.Add(socialPropertyObserver.Select(socialData => { return socialData.profilePicURL; }).Subscribe(imageURL =>
            {
                profileImage.SetImage(imageURL);
            }));

            disposables.Add(nameObserver.Subscribe(displayName =>
            {
                nameText.text = displayName;
            }));

            // A connected social profile shows the picture; otherwise the default icon is shown.
            disposables.Add(socialPropertyObserver.Select(socialData => { return socialData.IsConnected; }).Subscribe(isConnected =>
            {
                profileImage.gameObject.SetActive(isConnected);
                defaultIcon.gameObject.SetActive(!isConnected);
            }));

            disposables.Add(muteButtonObserver.Subscribe(showUnmute => unMuteButton.gameObject.SetActive(showUnmute)));
            disposables.Add(muteButtonObserver.Subscribe(showUnmute => muteButton.gameObject.SetActive(!showUnmute)));

            // The popup appears only on the selected slot, and while another slot is selected this
            // slot's buttons fade to half alpha. Example: selected index 2 shows slot 2's popup
            // and fades slots 0 and 1.
            disposables.Add(iconSelectedObserver.CombineLatest(fullscreenUIState.SelectedIconIndex, (buttonSelected, index) => buttonSelected && index == slotIndex)
                            .Subscribe(showPopup => selectionPopupRoot.SetActive(showPopup)));

            disposables.Add(iconSelectedObserver.CombineLatest(fullscreenUIState.SelectedIconIndex, (buttonSelected, index) => buttonSelected && index != slotIndex)
                            .Subscribe(fade => buttonFaderGroup.alpha = fade ? 0.5f : 1));

            iconButton.onClick.AddListener(() =>
            {
                // A click toggles the shared selection and moves the index to this slot only when
                // turning the selection on, so clicking any slot while one is selected just
                // deselects.
                var currentlySelected = fullscreenUIState.PlayerIconSelected.Value;
                store.Dispatch(new States.FullscreenUIActions.SetButtonSelected(!currentlySelected), fullscreenUIState);

                if (!currentlySelected)
                {
                    store.Dispatch(new States.FullscreenUIActions.SetSelectedButtonIndex(slotIndex), fullscreenUIState);
                }
            });

            muteButton.onClick.AddListener(() =>
            {
                if (isMine)
                {
                    VoiceManager.SetMuteMy(true);
                }
                else
                {
                    VoiceManager.MuteOtherUser(userID);
                }
            });

            unMuteButton.onClick.AddListener(() =>
            {
                if (isMine)
                {
                    VoiceManager.SetMuteMy(false);
                }
                else
                {
                    VoiceManager.UnmuteOtherUser(userID);
                }
            });

            // The slot becomes visible only after all bindings are in place.
            root.SetActive(true);
        }

        /// <summary>
        /// Returns the slot to its empty state: removes the button listeners added by Init, shows
        /// the default icon, hides the picture and popup, disposes all subscriptions and hides the
        /// root.
        /// </summary>
        public void Clear()
        {
            iconButton.onClick.RemoveAllListeners();
            muteButton.onClick.RemoveAllListeners();
            unMuteButton.onClick.RemoveAllListeners();

            profileImage.gameObject.SetActive(false);
            defaultIcon.gameObject.SetActive(true);
            selectionPopupRoot.SetActive(false);

            foreach(var disposable in disposables)
            {
                disposable.Dispose();
            }
            disposables.Clear();

            root.SetActive(false);
        }
    }
}
