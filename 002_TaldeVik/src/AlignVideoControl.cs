/*
 * Places this object in front of the headset camera whenever the screen is clicked or the media
 * controls are activated, but only while it is active in the hierarchy. It either turns to the
 * camera's yaw alone or copies the camera's full forward direction, then sits depth units along
 * its resulting forward direction from the camera.
 */
using TaldeVik;
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;
using Zenject;

public class AlignVideoControl : MonoBehaviour
{
    [SerializeField] private float depth;
    [SerializeField] private bool lookTowardsCamera;

    [Inject] private ScreenClickSignal screenClickSignal;
    [Inject] private ActivateMediaControlSignal activateMediaControlSignal;
    [Inject] private IVrHeadset headset;

    private void Awake()
    {
        screenClickSignal.AsObservable
            .TakeUntilDestroy(this)
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(_ => { AlignToView(); });

        activateMediaControlSignal.AsObservable
            .TakeUntilDestroy(this)
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(_ => { AlignToView(); });
    }

    private void AlignToView()
    {
        if (lookTowardsCamera)
        {
            var rot = headset.Camera.transform.rotation;
            // Keeps only the yaw: a camera at pitch 30 and yaw 90 gives a rotation of (0, 90, 0),
            // so the panel stays upright and its forward stays level.
            rot.eulerAngles = new Vector3(0, rot.eulerAngles.y, 0);
            transform.rotation = rot;
        }
        else
        {
            transform.forward = headset.Camera.transform.forward;
        }
        transform.position = headset.Camera.transform.position + (depth * transform.forward);
    }
}
