/*
 * Shows a button that switches the headset between VR and magic-window mode, and keeps a native
 * Android overlay in step with it. The component applies only to Cardboard headsets and stays
 * hidden on tablets. Its visibility follows the screen state: it shows only when the screen is
 * neither fullscreen nor transitioning, and it reappears after each scene load. The mode flag, the
 * magic-window signal and the sprite swap form a loop: a click flips headset.IsMagicWindow, and
 * the signal then calls SwitchSprite.
 */
using System;
using TaldeVik.States;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using Zenject;

namespace TaldeVik.Services.VrInput
{
    public class MagicWindowToggle : MonoBehaviour
    {
        [Inject] private MagicWindowSignal magicWindowSignal;
        [Inject] private IVrHeadset headset;
        [Inject] private ScreenState screenState;
        
        [SerializeField] private Button toggleButton;
        [SerializeField] private Sprite magicwindowSprite;
        [SerializeField] private Sprite vrSprite;

        private AndroidJavaClass nativeOverlayObject;

        void Awake()
        {
            // A deactivated object gets no Start, so on other headsets none of the setup below
            // runs.
            if (headset.Type != HeadsetType.Cardboard)
            {
                gameObject.SetActive(false);
                return;
            }

            if (nativeOverlayObject == null)
            {
                // The native overlay starts hidden. Later visibility changes drive it together
                // with the Unity button.
                nativeOverlayObject = new AndroidJavaClass("com.taldevikvr.activities.TaldeVikCardboardActivity");
                nativeOverlayObject?.CallStatic("setOverlayFragmentActive", false);
            }
        }
        
        void Start()
        {
            // The button starts hidden. Tablets return before any listener is added, so the button
            // stays hidden for good.
            toggleButton.gameObject.SetActive(false);
            if (PlatformManager.DeviceIsTablet())
            {
                return;
            }

            toggleButton.onClick.AddListener(() => { headset.IsMagicWindow = !headset.IsMagicWindow; });
            magicWindowSignal += SwitchSprite;

            SceneManager.sceneLoaded += OnSceneLoaded;
            SwitchSprite(headset.IsMagicWindow);

            // The combined stream yields true only when the screen is neither fullscreen nor
            // transitioning. For example, fullscreen=false and transitioning=true hides the
            // button.
            screenState.IsFullscreen
                .TakeUntilDestroy(this)
                .CombineLatest(screenState.IsTransitioning,
                    (isFullScreen, isTransitioning) => !isFullScreen && !isTransitioning)
                .TakeUntilDestroy(this)
                .Subscribe(ToggleVisibility);
        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if (!PlatformManager.DeviceIsTablet())
            {
                ToggleVisibility(true);
            }
        }

        private void SwitchSprite(bool isMagicWindow)
        {
            // If either sprite is unassigned, the method returns early, and the native overlay is
            // not switched either.
            if (!vrSprite || !magicwindowSprite)
            {
                return;
            }

            // The sprite shows the mode the user can switch to: magic-window mode displays the VR
            // sprite.
            toggleButton.image.sprite = isMagicWindow ? vrSprite : magicwindowSprite;

            SwitchNativeSprite(isMagicWindow);
        }
        
        public void ToggleVisibility(bool isVisible)
        {
           // In the mode-select scene, both the button and the native overlay keep their current
           // visibility.
           if (!TaldeVikScenes.IsActiveScene("CardboardModeSelect")) 
            {
                toggleButton.gameObject.SetActive(isVisible);
                nativeOverlayObject.CallStatic("setOverlayFragmentActive", isVisible);
            }
        }

        private void SwitchNativeSprite(bool isMagicWindow)
        {
            // The Unity image is made fully transparent, so only the native overlay's graphic is
            // seen.
            toggleButton.image.color=new Color(0,0,0,0);
            nativeOverlayObject.CallStatic("setOverlayFragment", isMagicWindow); 
        } 
    }
}
