/*
 * Measures frame rate in a coroutine that counts frames and, once more than a quarter second of
 * real time passes, writes the average FPS to a UI Text with a color tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    [SerializeField]
    private Text text;

    private const float updateInterval = 0.25f;

    System.Collections.IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        double lastInterval = Time.realtimeSinceStartup;
        int frames = 0;

        while (true)
        {
            ++frames;
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                // Averages over the real elapsed span, so 20 frames in 0.3 s shows 66.67 FPS, in
                // green.
                float fps = (float)(frames / (timeNow - lastInterval));
                frames = 0;
                lastInterval = timeNow;

                // do show work
                text.text = string.Format("{0:F2} FPS", fps);

                // colorize
                Color color = Color.green;
                // Below 10 is red, 10 up to under 30 is yellow, and anything higher stays green.
                if (fps < 10f)
                {
                    color = Color.red;
                }
                else if (fps < 30f)
                {
                    color = Color.yellow;
                }
                color.a = 0.5f;
                text.color = color;
            }
            // Waits one frame, so each loop pass adds exactly one frame to the count.
            yield return null;
        }
    }
}
