/*
 * Shows a button that flips the shared screen state between fullscreen and windowed, and swaps its
 * sprite to match. The button's game object is active only while the current content video has
 * type "2dScreen", no transition is running, and the headset is in magic-window mode. These three
 * conditions are joined with CombineLatest. A click dispatches SetIsFullscreenWithTimer, and the
 * store's epic then updates IsFullscreen and IsTransitioning, which this component observes in
 * turn.
 */
using System;
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using TaldeVik.States.ScreenActions;
using Redux;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class FullScreenToggle : MonoBehaviour
{
    [SerializeField] private Sprite enableFullScreen;
    [SerializeField] private Sprite disableFullScreen;

    private const float TransitionTime = 1f;

    private Image buttonImage;
    private Button fullScreenToggleButton;


    [Inject] private Store store;
    [Inject] private MagicWindowSignal magicWindowSignal;
    [Inject] private TaldeVik.States.ScreenState screenState;
    [Inject] private EnvironmentProvider environmentProvider;
    [Inject] private IVrHeadset headset;

    private void Awake()
    {
        fullScreenToggleButton = GetComponent<Button>();
        buttonImage = GetComponent<Image>();

        // Wrapping the headset's current flag in a reactive property gives CombineLatest a
        // starting value before the signal ever fires; later signal values are merged in when a
        // signal is bound.
        IObservable<bool> isMagicWindowObs = new BoolReactiveProperty(headset.IsMagicWindow);

        if (magicWindowSignal != null)
        {
            isMagicWindowObs = isMagicWindowObs.Merge(magicWindowSignal.AsObservable);
        }

        // Null videos are filtered out, so until a non-null video arrives this stream emits
        // nothing and the combined stream below never changes the button's active state.
        var is2dContentObs = environmentProvider.CurrentContentVideo
            .Where(contentVideo => contentVideo != null)
            .Select(contentVideo => contentVideo.Type == "2dScreen");

        var isTransitioningobs = screenState.IsTransitioning;

        is2dContentObs
            .CombineLatest(isTransitioningobs, (is2DContent, isTransitioning) =>
            {
                return is2DContent && !isTransitioning;
            })
            .CombineLatest(isMagicWindowObs, (enabled, isMagicWindow) => enabled && isMagicWindow)
            .TakeUntilDestroy(this)
            .Subscribe(enabled => gameObject.SetActive(enabled));

        fullScreenToggleButton.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // Clicks during a transition are ignored, so a second click cannot start a
                // competing request.
                if (!screenState.IsTransitioning.Value)
                {
                    bool isCurrentlyFullscreen = screenState.IsFullscreen.Value;
                    // Leaving fullscreen takes 0.5 s; entering takes TransitionTime, which is 1 s.
                    float transitionTime = isCurrentlyFullscreen ? .5f : TransitionTime;

                    store.Dispatch(new SetIsFullscreenWithTimer
                    {
                        IsFullscreen = !isCurrentlyFullscreen,
                        TransitionTime = TimeSpan.FromSeconds(transitionTime)
                    });
                }
            });

        screenState.IsFullscreen
            .TakeUntilDestroy(this)
            .Subscribe(isFullScreen =>
            {
                SetToggleButtonImage(isFullScreen);
            }
        );
    }

    private void SetToggleButtonImage(bool isFullScreen)
    {
        buttonImage.sprite = isFullScreen ? disableFullScreen : enableFullScreen;
    }
}
