/*
 * Shows a button that toggles gyro locking in the shared screen state and swaps its sprite between
 * the locked and unlocked images. The button is active only in magic-window mode while the screen
 * is neither fullscreen nor transitioning. A click dispatches SetIsGyroLocked with the inverse of
 * the current value. The reducer's change to IsGyroLocked then flows back to update the sprite.
 * The object starts inactive and is switched on after each scene load unless "CardboardModeSelect"
 * is the active scene.
 */
using System;
using TaldeVik.Services.VrInput;
using TaldeVik.States.ScreenActions;
using Redux;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class GyroLockingToggle : MonoBehaviour
{
    [SerializeField] private Sprite enableGyroImage;
    [SerializeField] private Sprite disableGyroImage;

    private Image buttonImage;
    private Button gyroToggleButton;

    [Inject] private Store store;
    [Inject] private TaldeVik.States.ScreenState screenState;
    [Inject] private MagicWindowSignal magicWindowSignal;
    [Inject] private IVrHeadset headset;

    private void Awake()
    {
        gyroToggleButton = GetComponent<Button>();
        buttonImage = GetComponent<Image>();

        IObservable<bool> isMagicWindowObs = new BoolReactiveProperty(headset.IsMagicWindow);

        if (magicWindowSignal != null)
        {
            isMagicWindowObs = isMagicWindowObs.Merge(magicWindowSignal.AsObservable);
        }

        // A small screen here means windowed and not mid-transition; for example, fullscreen=false
        // with transitioning=true gives false, which hides the button during the animation.
        var isSmallscreenObs = screenState.IsFullscreen.CombineLatest(screenState.IsTransitioning, (isFullscreen, isTransitioning) =>
        {
            return !isFullscreen && !isTransitioning;
        });

        isMagicWindowObs
            .CombineLatest(isSmallscreenObs, (isMWMode, isSmallscreen) => isMWMode && isSmallscreen)
            .TakeUntilDestroy(this)
            .Subscribe(buttonEnabled => gameObject.SetActive(buttonEnabled));

        gyroToggleButton.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                store.Dispatch(new SetIsGyroLocked
                {
                    IsGyroLocked = !screenState.IsGyroLocked.Value,
                }, screenState);
            }
        );

        screenState.IsGyroLocked
            .TakeUntilDestroy(this)
            .Subscribe(isLocked =>
            {
                SetToggleButtonImage(isLocked);
            }
        );

        // Set to false by default
        gameObject.SetActive(false);
        // The handler is attached to a static event, so OnDestroy must detach it. After a load it
        // activates the object regardless of the combined visibility stream, whose last value
        // applies again only when that stream next emits.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
    {
        if (TaldeVikScenes.IsActiveScene("CardboardModeSelect")) return;
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void SetToggleButtonImage(bool isGyroLocked)
    {
        // A locked gyro shows enableGyroImage; an unlocked gyro shows disableGyroImage.
        buttonImage.sprite = isGyroLocked ? enableGyroImage : disableGyroImage;
    }
}
