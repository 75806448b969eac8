/*
 * Recentres XR head tracking when the multi-tap gesture fires, but not in magic-window mode. It
 * triggers an animator fade of a centering message. While that message is visible, Update keeps it
 * floating in front of the head.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Recenter Screen")]
public class RecenterScreen : MonoBehaviour
{
    /// <summary>
    /// The static flag can block every recentre call from all instances at once.
    /// </summary>
    public static bool isRunning = true;

    [SerializeField]
    private MultiTapGesture multiTapGesture;

    [SerializeField]
    private Animator fadeAnimator;

    [SerializeField]
    private CanvasGroup centeringMessage;

    [SerializeField]
    private float messageDistance = 35.0f;

    private void Start()
    {
        multiTapGesture.OnActivated += RecenterCam;
    }

    public void RecenterCam()
    {
        if (isRunning == false)
        {
            return;
        }

        var movedPlayerView = false;
        if (!PlatformManager.IsMagicWindow())
        {
            UnityEngine.XR.InputTracking.Recenter();
            movedPlayerView = true;
        }

        // The fade is triggered only when tracking was actually recentred.
        if (movedPlayerView)
        {
            // Fade the centering message
            fadeAnimator.SetTrigger("fadeInMessage");
        }
    }

    private void Update()
    {
        // If we are supposed to show the centering message
        if (!PlatformManager.IsMagicWindow() && centeringMessage.alpha > 0.0f)
        {
            // Update the canvas' position
            var centerPos = Vector3.zero;
            var headDirection = Vector3.zero;

            if (!PlatformManager.IsMagicWindow())
            {
                centerPos = UnityEngine.XR.InputTracking.GetLocalPosition(UnityEngine.XR.XRNode.CenterEye);
                headDirection = UnityEngine.XR.InputTracking.GetLocalRotation(UnityEngine.XR.XRNode.CenterEye) * Vector3.forward;
            }

            // Places the message messageDistance units along the head's forward direction,
            // measured from the head position.
            centeringMessage.transform.position = centerPos + headDirection.normalized * messageDistance;
            centeringMessage.transform.LookAt(centerPos);
            // After LookAt points the canvas's forward axis at the head, a 180° turn points that
            // axis away from it.
            centeringMessage.transform.Rotate(0, 180, 0);
        }
    }
}
