/*
 * Drives the look direction of the livatar that the LivatarBuilder on the same object builds.
 * Every frame after a model exists, it reflects the headset camera's forward vector and passes the
 * result to the model's animation controller. When subscribeToPlayer is set, Start subscribes to
 * the local player's customization so the livatar is rebuilt on each change, and OnDestroy removes
 * that subscription.
 */
using UnityEngine;
using UniRx;
using Zenject;
using TaldeVik.Services.VrInput;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Configuration;

[RequireComponent(typeof(LivatarBuilder))]
public class MirrorLivatarBuilder : MonoBehaviour
{
    [SerializeField]
    bool subscribeToPlayer = false;

    [Inject]
    IVrHeadset headset;

    [Inject]
    ProfileManager profileManager;

    LivatarBuilder builder;

    void Awake()
    {
        builder = GetComponent<LivatarBuilder>();
        Observable.EveryUpdate()
            .TakeUntilDestroy(this)
            .Where(_ => builder.currentModelReferences != null)
            .Subscribe((_) =>
            {
                var floorPosition = transform.position;
                floorPosition.y = headset.Camera.transform.position.y;
                // The normal is horizontal and points from this object toward the camera, because
                // floorPosition is lifted to camera height. Reflecting across it flips the forward
                // vector's component along that line.
                var lookVector = Vector3.Reflect(headset.Camera.transform.forward, (headset.Camera.transform.position - floorPosition).normalized);
                builder.currentModelReferences.animationController.SetLookVector(lookVector);
            });
    }

    void Start()
    {
        if(subscribeToPlayer)
            profileManager.customizationBroadcaster.SubscribeMy(this.RefreshLivatar);
    }

    void OnDestroy()
    {
        if (subscribeToPlayer)
            profileManager.customizationBroadcaster.UnsubscribeMy(this.RefreshLivatar);
    }

    void RefreshLivatar(LivatarCustomizationData customizationData)
    {
        builder.Refresh(customizationData);
    }
}
