/*
 * Parks the injected video controller at a fixed far position on start and launches 360 videos
 * through it. Launch360Video activates the controller and gives it two callbacks. The start
 * callback saves the headset root pose and moves the root to the controller's camera root. The end
 * callback restores the saved pose and hides the controller again.
 */
using TaldeVik;
using TaldeVik.Services.VrInput;
using SolveTor;
using UnityEngine;
using Zenject;

public class Video360Launcher : MonoBehaviour
{
    [Inject]
    private IVrHeadset headset;
    
    [Inject]
    private Video360Controller controller;

    private Transform cameraOriginalParent;
    private Vector3 cameraOriginalPosition;
    private Quaternion cameraOriginalRotation;
    /// <summary>
    /// The controller is placed 1500 units along x from the origin.
    /// </summary>
    private Vector3 RootPosition = new Vector3(1500f, 0f, 0f);

    void Start()
    {
        InitializeVideoController();
        EventManager.Raise<string, System.EventArgs>("EVENT_RESET_PLAYER_CAMERA_MW", null, null);
    }

    void InitializeVideoController()
    {
        controller.transform.position = RootPosition;
        controller.Deactivate();
    }

    private void MoveCameraTo()
    {
        // The pose is saved and restored in world space. Each call overwrites the saved pose, so
        // only the latest one can be restored.
        cameraOriginalPosition = headset.Root.position;
        cameraOriginalRotation = headset.Root.rotation;

        headset.Root.localPosition = controller.GetCameraRoot().position;   
        headset.Root.localRotation = controller.GetCameraRoot().rotation;
    }

    private void MoveCameraFrom()
    {
        headset.Root.position = cameraOriginalPosition;
        headset.Root.rotation = cameraOriginalRotation;
    }

    // Public methods

    public void Launch360Video(VideoData videoData,System.Action recordPlayAnalytics = default,System.Action<double> recordEndAnalytics = default)
    {
        // Activating first makes the visual root visible before Launch runs the start callback and
        // opens the video.
        controller.Activate();

        System.Action onStart = () =>
        {
            MoveCameraTo();
        };

        System.Action onEnd = () =>
        {
            MoveCameraFrom();
            controller.Deactivate();
        };

        controller.Launch(videoData, onStart, onEnd, recordPlayAnalytics, recordEndAnalytics);
    }
}
