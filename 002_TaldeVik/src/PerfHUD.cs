/*
 * Measures real time between frames, keeps the last frameRateHistory instantaneous frame rates,
 * and each frame writes averages of the newest 10, 60 and 180 samples into the three Text fields
 * of perfHUDUI, which must be assigned in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PerfHUD : MonoBehaviour {

  [SerializeField] private PerfHUDUI perfHUDUI;
  [SerializeField] private int frameRateHistory = 300;
  private List<float> frameRates = new List<float>();
  private float lastTime;

  void Start() {
    lastTime = Time.realtimeSinceStartup;
  }

  void Update() {
    // realtimeSinceStartup ignores Time.timeScale, so slow motion set elsewhere does not change
    // these readings.
    var currentTime = Time.realtimeSinceStartup;
    var deltaTime = currentTime - lastTime;
    lastTime = Time.realtimeSinceStartup;
    frameRates.Add(1.0f / deltaTime);

    // RemoveAt(0) drops the oldest sample, keeping the list a rolling window.
    while (frameRates.Count > frameRateHistory) {
      frameRates.RemoveAt(0);
    }

    var tenFrameRateAvg = 0f;
    var sixtyFrameRateAvg = 0f;
    var oneEightyFrameRateAvg = 0f;
    var count = 0;
    if (frameRates.Count > 0) {
      for (int i = frameRates.Count - 1; i >= 0; i--) {
        float frameRate = frameRates[i];
        if (count < 10) {
          tenFrameRateAvg += frameRate;
        }
        if (count < 60) {
          sixtyFrameRateAvg += frameRate;
        }
        if (count < 180) {
          oneEightyFrameRateAvg += frameRate;
        }

        count += 1;
      }

      // Sums are divided by the fixed window size, not by the samples actually summed, so with
      // only 30 samples at 60 fps the 60-frame average reads 30.
      tenFrameRateAvg = tenFrameRateAvg / 10f;
      sixtyFrameRateAvg = sixtyFrameRateAvg / 60f;
      oneEightyFrameRateAvg = oneEightyFrameRateAvg / 180f;
    }

    perfHUDUI.tenFrameRateText.text = tenFrameRateAvg.ToString();
    perfHUDUI.sixtyFrameRateText.text = sixtyFrameRateAvg.ToString();
    perfHUDUI.oneEightyFrameRateText.text = oneEightyFrameRateAvg.ToString();
  }

  [System.Serializable]
  public class PerfHUDUI {
    public Text tenFrameRateText;
    public Text sixtyFrameRateText;
    public Text oneEightyFrameRateText;
  }
}
