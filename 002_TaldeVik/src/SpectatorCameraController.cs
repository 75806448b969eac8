using TaldeVik.Multiplayer;
using UnityEngine;

/// <summary>
/// This component is meant to be attached in the same root as the camera.
/// It handles different camera behaviours mainly used when it wants to be used as a spectator camera behind a custom livatar/stadium.
/// </summary>
[RequireComponent(typeof(MouseLook))]
public class SpectatorCameraController : MonoBehaviour
{
    public static bool spectatorMode = false;
    public static int spectatedPlayerID = 0;
    private MouseLook mouseLook;
    private bool enableMouseLook;
    
    private Transform controllingTransform;
    private LivatarController controllingLivatarController;

    private void Start()
    {
        mouseLook = gameObject.GetComponent<MouseLook>();
        // Free look is only offered off Cardboard, and on desktop or in the editor; on mobile
        // builds the MouseLook stays disabled from the start.
        enableMouseLook = !PlatformManager.IsCardboard() && (Application.isEditor || !Application.isMobilePlatform);
        mouseLook.enabled = enableMouseLook;
    }

    private void Update()
    {
        if (spectatorMode)
        {
            // In spectator mode free look, where the platform allows it, follows whether a controlling
            // transform is set, overriding the Space toggle each frame.
            mouseLook.enabled = enableMouseLook && (controllingTransform == null);
        }
        else if(enableMouseLook && Input.GetKeyDown(KeyCode.Space))
        {
            mouseLook.enabled = !mouseLook.enabled;

        }
    }
}
