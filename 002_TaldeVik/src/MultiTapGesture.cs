/*
 * Raises OnActivated when at least tapCount taps or mouse presses land in one burst. A burst ends
 * once timeSpan milliseconds pass with no new tap.
 */
using UniRx;
using UnityEngine;

public class MultiTapGesture : MonoBehaviour
{
    public delegate void TapAction();
    private float buttonCooler;
    private int buttonCount;
    [SerializeField] private int tapCount = 2;
    [Tooltip("Time span is in milliseconds")]
    [SerializeField] private float timeSpan = 250;

    public event TapAction OnActivated;

    void Start()
    {
        var taps = Observable.EveryUpdate()
            .Where(_ => Input.GetButtonUp("Tap") || Input.GetMouseButtonDown(0));

        // Throttle emits after a quiet gap, which closes the buffer. With 250 ms and tapCount 2,
        // taps at 0 and 200 ms give a two-item buffer at 450 ms, and the event fires.
        taps.Buffer(taps.Throttle(System.TimeSpan.FromMilliseconds(timeSpan)))
            .Where(xs => xs.Count >= tapCount)
            .Subscribe(xs =>
            {
                if (OnActivated != null)
                    OnActivated();
            })
            .AddTo(this);

    }
}
