/*
 * Two controllers show and hide the media control panel with CanvasGroup fades.
 * FloatingVideoControl handles headset mode and MagicWindowVideoControl handles magic-window mode;
 * headset.IsMagicWindow decides which one takes an activate signal. Both ignore activation and
 * screen clicks while the CDI view is open and hide when it opens. Each deactivates itself at the
 * end of Start, and its TakeUntilDestroy subscriptions keep receiving signals while inactive. A
 * screen click toggles the panel, and a shown panel hides after a timer; starting a timer disposes
 * the previous one, so at most one is pending.
 */
using System;
using DG.Tweening;
using TaldeVik.Services.VrInput;
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TaldeVik
{
    public class FloatingVideoControl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private CanvasGroup canvasGroup;

        private IMediaControlView mediaControlView;
        /// <summary>
        /// Pending auto-hide timer; disposing it cancels the hide.
        /// </summary>
        private IDisposable automaticFadeDisposable;

        [Inject] private IVrHeadset headset;
        [Inject] private ActivateMediaControlSignal activateSignal;
        [Inject] private DisableMediaControlSignal disableSignal;
        [Inject] private ScreenClickSignal screenClickSignal;
        [Inject] private CDIViewState cdiViewState;

        void Start()
        {
            mediaControlView = GetComponent<IMediaControlView>();

            activateSignal.AsObservable
                .TakeUntilDestroy(this).Where(_ => !headset.IsMagicWindow && !cdiViewState.IsActive.Value)
                .Subscribe(tuple =>
                {
                    gameObject.SetActive(true);
                    if (mediaControlView != null)
                        mediaControlView.Activate(tuple.Item1, tuple.Item2);
                    Show();
                    // Newly activated controls stay fully requested for one second before the
                    // automatic hide starts.
                    StartAutomaticFade(TimeSpan.FromSeconds(1));
                });

            disableSignal.AsObservable
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    if (mediaControlView != null)
                        mediaControlView.Disable();

                    gameObject.SetActive(false);
                });

            screenClickSignal.AsObservable
                .TakeUntilDestroy(this)
                .Where(_ => gameObject.activeInHierarchy && !cdiViewState.IsActive.Value)
                .Subscribe(_ =>
                {
                    // A panel that is hidden or mid-fade counts as hidden, so it is shown and kept
                    // for 5 seconds. A fully shown panel is hidden at once.
                    if (canvasGroup.alpha < 1)
                    {
                        Show();
                        StartAutomaticFade(TimeSpan.FromSeconds(5));
                    }
                    else
                    {
                        Hide();
                        automaticFadeDisposable?.Dispose();
                    }
                });

            cdiViewState.IsActive.TakeUntilDestroy(this)
                .Where(_ => gameObject.activeInHierarchy)
                .Subscribe(isActive =>
                {
                    if (isActive)
                    {
                        Hide();
                    }
                });

            // Starts hidden and inactive with the view's bindings cleared; only the activate
            // signal turns it on.
            if (mediaControlView != null)
                mediaControlView.Disable();
            gameObject.SetActive(false);
        }

        void Show()
        {
            canvasGroup.blocksRaycasts = true;
            // Raycasts turn on at once, so the panel is clickable while it fades in. Hide turns
            // them off only after its 1 second fade ends.
            canvasGroup.DOFade(1f, 1f);
        }

        void Hide()
        {
            canvasGroup.DOFade(0f, 1f).OnComplete(() => { canvasGroup.blocksRaycasts = false; });
            // Cancels any pending timer so it cannot call Hide again later.
            automaticFadeDisposable?.Dispose();
        }

        void StartAutomaticFade(TimeSpan timeToFade)
        {
            automaticFadeDisposable?.Dispose();
            automaticFadeDisposable = Observable.Timer(timeToFade)
                .TakeUntilDisable(this)
                .Subscribe(_ => { Hide(); });
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // While the pointer is over the panel no timer runs, so the panel stays shown. Leaving
            // restarts a 3 second countdown.
            automaticFadeDisposable?.Dispose();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            StartAutomaticFade(TimeSpan.FromSeconds(3));
        }
    }

    /// <summary>
    /// Magic-window variant. It also fades cdiToggleGroup with the controls and swaps visibility
    /// with magicWindowToggle.
    /// </summary>
    public class MagicWindowVideoControl : MonoBehaviour, IPointerEnterHandler
    {
        [Inject] IVrHeadset headset;

        IMediaControlView mediaControlView;
        [SerializeField] CanvasGroup controlsGroup;
        [SerializeField] Services.VrInput.MagicWindowToggle magicWindowToggle;

        [SerializeField] CanvasGroup cdiToggleGroup;
        [Inject] ScreenClickSignal screenClickSignal;
        [Inject] ActivateMediaControlSignal activateSignal;
        [Inject] DisableMediaControlSignal disableSignal;
        [Inject] CDIViewState cdiViewState;
        [Inject] States.ScreenState screenState;

        IDisposable automaticFadeDisposable;

        void Start()
        {
            mediaControlView = GetComponent<IMediaControlView>();

            activateSignal.AsObservable
                .TakeUntilDestroy(this).Where(_ => headset.IsMagicWindow && !cdiViewState.IsActive.Value)
                .Subscribe(tuple =>
                {
                    gameObject.SetActive(true);
                    // The CDI toggle group is activated and deactivated together with this object.
                    cdiToggleGroup.gameObject.SetActive(true);
                    if (mediaControlView != null)
                        mediaControlView.Activate(tuple.Item1, tuple.Item2);
                    Show();
                    StartAutomaticFade(TimeSpan.FromSeconds(1));
                });

            disableSignal.AsObservable
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    Hide();

                    if (mediaControlView != null)
                        mediaControlView.Disable();

                    gameObject.SetActive(false);

                    cdiToggleGroup.gameObject.SetActive(false);
                });

            screenClickSignal.AsObservable
                .TakeUntilDestroy(this)
                .Where(_ => gameObject.activeInHierarchy && !cdiViewState.IsActive.Value)
                .Subscribe(_ =>
                {
                    if (controlsGroup.alpha < 1)
                    {
                        Show();
                        StartAutomaticFade(TimeSpan.FromSeconds(5));
                    }
                    else
                    {
                        Hide();
                        automaticFadeDisposable?.Dispose();
                    }
                });

            cdiViewState.IsActive.TakeUntilDestroy(this)
                .Where(_ => gameObject.activeInHierarchy)
                .Subscribe(isActive =>
                {
                    if (isActive)
                    {
                        Hide();
                    }
                });

            // Every use of the controls restarts a 3 second auto-hide, so the panel stays up while
            // someone is using it.
            mediaControlView.InteractionStream.Subscribe(_ => { StartAutomaticFade(TimeSpan.FromSeconds(3)); });


            if (mediaControlView != null)
                mediaControlView.Disable();
            gameObject.SetActive(false);
            cdiToggleGroup.gameObject.SetActive(false);
        }

        void Show()
        {
            // The magic-window toggle is hidden while the controls show. Hide brings it back after
            // the fade unless the screen is fullscreen.
            magicWindowToggle.ToggleVisibility(false);
            
            controlsGroup.DOFade(1f, 0.5f).OnComplete(() =>
            {
                controlsGroup.alpha = 1;
                controlsGroup.blocksRaycasts = true;
            });

            cdiToggleGroup.DOFade(1f, 0.5f).OnComplete(() =>
            {
                cdiToggleGroup.alpha = 1;
                cdiToggleGroup.blocksRaycasts = true;
            });
        }

        void Hide()
        {
            controlsGroup.DOFade(0f, 0.5f).OnComplete(() =>
            {
                controlsGroup.alpha = 0;
                controlsGroup.blocksRaycasts = false;
                if (!screenState.IsFullscreen.Value)
                {
                     magicWindowToggle.ToggleVisibility(true);
                }
            });

            cdiToggleGroup.DOFade(0f, 0.5f).OnComplete(() =>
            {
                // When the fade ends, the CDI toggle group stays visible and clickable only if the
                // CDI view is open at that moment. In that case its alpha snaps back to 1;
                // otherwise it stays at 0 with raycasts off.
                cdiToggleGroup.alpha = (!cdiViewState.IsActive.Value) ? 0 : 1;
                cdiToggleGroup.blocksRaycasts = cdiViewState.IsActive.Value;
            });

            automaticFadeDisposable?.Dispose();
        }

        void StartAutomaticFade(TimeSpan timeToFade)
        {
            automaticFadeDisposable?.Dispose();
            automaticFadeDisposable = Observable.Timer(timeToFade)
                .TakeUntilDisable(this)
                .Subscribe(_ => { Hide(); });
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Unlike the floating version, pointer entry restarts a 3 second countdown rather than
            // cancelling it.
            StartAutomaticFade(TimeSpan.FromSeconds(3));
        }
    }
}
