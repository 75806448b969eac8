/*
 * Drives a persistent fullscreen overlay made of animator flags, a notification root, channel and
 * title labels, and an auto-hide timer. The object is detached from its parent and kept across
 * scene loads. Entering fullscreen starts a 5 s timer that dispatches SetIsShowing(false); leaving
 * fullscreen stops that timer and closes the notification view. Selecting a player icon stops the
 * timer, and deselecting it starts the timer again. The notification root is active only while
 * fullscreen and not transitioning.
 */
using System;
using System.Linq;
using TaldeVik.Data;
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using TaldeVik.States;
using TaldeVik.States.FullscreenUIActions;
using Redux;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Text = UnityEngine.UI.Text;

namespace TaldeVik.Fullscreen
{
    public class FullscreenUI : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Text channelText;
        [SerializeField] private Text programmingText;

        [SerializeField] private SimpleNotificationView notificationView;
        [SerializeField] private GameObject notificationRoot;

        [Inject] private MagicWindowSignal magicWindowSignal;
        [Inject] private Store store;
        [Inject] private FullscreenUIState fullscreenUIState;
        [Inject] private EnvironmentProvider environmentProvider;
        [Inject] private States.ScreenState screenState;
        [Inject] private ApplicationState applicationState;

        private const float TimeToHide = 5f;
        private const float TransitionTime = 1f;

        private const string IsShowingHash = "isShowing";
        private const string IsFullscreenHash = "isFullscreen";

        private void Awake()
        {
            // Move gameObject to root, as it's on a DonNotDestroy root
            transform.SetParent(null);
            // Unity keeps only root objects alive with DontDestroyOnLoad, which is why the parent
            // is cleared first.
            DontDestroyOnLoad(gameObject);

            // Setup logic for auto hiding the UI
            IDisposable autoHideTimer = null;

            // Starts a one-shot 5 s timer whose subscription is stored in autoHideTimer so that
            // stopHidingTimer can cancel it; TakeUntilDestroy also ends it if the object is
            // destroyed.
            System.Action startHidingTimer = () =>
            {
                autoHideTimer = Observable.Timer(TimeSpan.FromSeconds(TimeToHide))
                    .TakeUntilDestroy(this)
                    .Subscribe(_ =>
                    {
                        store.Dispatch(new SetIsShowing(false), fullscreenUIState);
                    });
            };

            System.Action stopHidingTimer = () =>
            {
                // The null check is needed because no timer exists until one has been started.
                autoHideTimer?.Dispose();
            };

            var isTransitioningObs = screenState.IsTransitioning;
            var isFullscreenObs = screenState.IsFullscreen;
            var isShowingObs = fullscreenUIState.IsShowing;

            magicWindowSignal.AsObservable
                .TakeUntilDestroy(this)
                .Subscribe(isMagicWindow =>
                {
                    // Leaving magic-window mode always hides the UI; entering it keeps the current
                    // showing value rather than forcing it on.
                    bool showingUI = isMagicWindow && fullscreenUIState.IsShowing.Value;
                    store.Dispatch(new SetIsShowing(showingUI), fullscreenUIState);
                });

            isFullscreenObs
                .TakeUntilDestroy(this)
                .Subscribe(isFullscreen =>
            {
                animator.SetBool(IsFullscreenHash, isFullscreen);
            });

            isShowingObs
                .TakeUntilDestroy(this)
                .Subscribe(isShowing =>
            {
                animator.SetBool(IsShowingHash, isShowing);
            });

            // IsFullscreen sends its current value on subscribe. An initial true starts the timer
            // at once, and an initial false stops it and closes the notification view.
            isFullscreenObs
                .TakeUntilDestroy(this)
                .Where(isFullscreen => isFullscreen)
                .Subscribe(_ => startHidingTimer());

            isFullscreenObs
                .TakeUntilDestroy(this)
                .Where(isFullscreen => !isFullscreen)
                .Subscribe(_ =>
                {
                    stopHidingTimer();
                    notificationView.Close();
                });

            // Setup notification visibility locking

            isFullscreenObs
                .TakeUntilDestroy(this)
                .CombineLatest(isTransitioningObs, (isFullscreen, isTransitioning) => isFullscreen && !isTransitioning)
                .Subscribe(showNotification => notificationRoot.SetActive(showNotification));
            
            // While a player icon is selected the overlay stays up. Deselection starts a new 5 s
            // countdown with no fullscreen check.
            fullscreenUIState.PlayerIconSelected
                .TakeUntilDestroy(this)
                .Where(isSelection => isSelection)
                .Subscribe(_ => stopHidingTimer());

            fullscreenUIState.PlayerIconSelected
                .TakeUntilDestroy(this)
                .Where(isSelection => !isSelection)
                .Subscribe(_ => startHidingTimer());

            // Set Labels
            environmentProvider.CurrentContent
                .Where(content => content != null)
                .TakeUntilDestroy(this)
                .Subscribe(content =>
                {
                    channelText.text = content.GetCallsign();
                    // The title comes from the first text asset whose key is "cdi-title-a"; if
                    // text_assets is null or no key matches, the label gets null.
                    programmingText.text = content.text_assets?.FirstOrDefault(x => x.key == "cdi-title-a")?.text;
                });
        }
    }
}
