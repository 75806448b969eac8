/*
 * Measures frame rate over windows of just over a quarter second of real time. After each window
 * it stores the result in fps, optionally logs it and raises the static onFPSChanged event.
 */
using UnityEngine;

public class FPSCalculator : MonoBehaviour
{
    private const float updateInterval = 0.25f;

    [SerializeField]
    private bool logOutput;

    public float fps
    {
        get;
        set;
    }

    private double lastInterval;
    private int frames = 0;

    public delegate void OnFPSChangedHandler(float fps);
    public static event OnFPSChangedHandler onFPSChanged;

    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            // Frames divided by elapsed time: 16 frames in 0.26 s gives about 61.5.
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
            if (logOutput)
            {
                Debug.Log("FPS: " + fps);
            }

            if (onFPSChanged != null)
            {
                onFPSChanged(fps);
            }
        }
    }
}
