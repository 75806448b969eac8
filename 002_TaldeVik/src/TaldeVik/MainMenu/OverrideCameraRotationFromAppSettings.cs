/*
 * Applies the main-menu camera yaw from the application settings once the settings first become
 * available. The headset is recentered and its root is then rotated, so the yaw is measured from
 * the recentered pose.
 */
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.MainMenu
{
    public class OverrideCameraRotationFromAppSettings : MonoBehaviour
    {
        [Inject]
        private IVrHeadset headset;

        [Inject]
        private ApplicationState applicationState;
        
        void Start()
        {
            // Takes only the first non-null settings value and then waits one frame before acting.
            // TakeUntilDestroy drops the subscription if this object is destroyed first.
            applicationState.Settings
                .TakeUntilDestroy(this)
                .First(settings => settings != null)
                .DelayFrame(1)
                .Subscribe(settings =>
            {
                headset.Recenter();
                
                var rotation = new Vector3(0, settings.mainMenuCameraInitialYaw, 0);
                headset.Root.rotation = Quaternion.Euler(rotation);
            });
        }
    }
}
