/*
 * Rotates a camera transform from the device gyroscope while a Cardboard headset is in
 * magic-window mode. Start combines the magic-window state, the screen state and the gyro lock
 * into one reactive condition that switches this component's enabled flag, so Update runs only
 * while all of them allow it. On any other headset type the component disables itself at once.
 */
using TaldeVik.Services.VrInput;
using TaldeVik.States;
using UniRx;
using UnityEngine;
using Zenject;

public class GyroCamera : MonoBehaviour
{
    [SerializeField]
    private Transform Camera;

    [InjectOptional]
    private MagicWindowSignal magicWindowSignal;

    [Inject]
    private ScreenState screenState;
    [Inject]
    private IVrHeadset headset;

    void Start()
    {
        Application.targetFrameRate = 60;

        if (headset.Type == HeadsetType.Cardboard)
        {
            // The initial mode comes from the headset, and the optional signal is merged in so its
            // later values take over.
            System.IObservable<bool> magicWindowMode = new UniRx.BoolReactiveProperty(headset.IsMagicWindow);

            if (magicWindowSignal != null)
            {
                magicWindowMode = UniRx.Observable.Merge(magicWindowMode, magicWindowSignal.AsObservable);
            }

            var isSmallscreen = UniRx.Observable.CombineLatest(screenState.IsFullscreen, screenState.IsTransitioning, (isFullscreen, isTransitioning) => !isFullscreen && !isTransitioning);

            var gryoEnabled = UniRx.Observable.CombineLatest(magicWindowMode, isSmallscreen, (isMWMode, isSmallscreen1) => isMWMode && isSmallscreen1);

            // Writing to enabled starts or stops Update; AddTo disposes the subscription when this
            // object is destroyed.
            UniRx.Observable.CombineLatest(gryoEnabled, screenState.IsGyroLocked, (isGyroEnabled, isGyroLocked) => isGyroEnabled && !isGyroLocked)
                .Subscribe(gyroEnabled => enabled = gyroEnabled)
                .AddTo(this);

            Input.gyro.enabled = true;
        }
        else
        {
            // Disable this if the player is not using a cardboard headset
            enabled = false;
        }
    }

    void Update()
    {
        Vector3 angles = Camera.eulerAngles;

        Vector3 rAngles = -Input.gyro.rotationRateUnbiased;

        // Each rate is truncated toward zero to one decimal, so small drift becomes zero: 0.37
        // becomes 0.3, and -0.05 becomes 0.
        rAngles.x = FirstSigDigit(rAngles.x);
        rAngles.y = FirstSigDigit(rAngles.y);
        rAngles.z = FirstSigDigit(rAngles.z);

        // The rate in radians per second times the frame time, times 180/π, gives degrees: 0.3
        // rad/s over 1/60 s adds about 0.29°.
        angles += rAngles * Time.deltaTime * 180 / Mathf.PI;

        // Roll is forced to zero so the horizon stays level.
        angles.z = 0f;
        Camera.eulerAngles = angles;
    }

    private float FirstSigDigit(float num)
    {
        return (int)(num * 10) / 10f;
    }
}
