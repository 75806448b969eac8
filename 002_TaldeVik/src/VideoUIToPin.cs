/*
 * Reparents this object to each transform sent on the injected signal and resets its local
 * placement, stopping when this object is destroyed.
 */
using TaldeVik;
using UnityEngine;
using Zenject;
using SRF;
using UniRx;
using UniRx.Triggers;

public class VideoUIToPin : MonoBehaviour
{
    [Inject]
    VideoUISetParentSignal videoUISignal;

    void Awake()
    {
        videoUISignal.AsObservable
        .TakeUntilDestroy(this)
        .Subscribe(parent =>
        {
            transform.SetParent(parent);
            transform.ResetLocal();
        });
    }
}
