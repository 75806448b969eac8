/*
 * Shows a stat as a percent label and animates a slider toward its numeric value over one second.
 */
using System.Globalization;
using DG.Tweening;
using TaldeVik.Stats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Tabs.Stats
{
    public class LiveStatsSlider : MonoBehaviour, ILiveStatsUI
    {
        [SerializeField] private Slider           slider;
        [SerializeField] private TextMeshProUGUI  sliderValue;

        public void SetValue(string value)
        {
            // Parsing uses the invariant culture, so "12.5" is read the same on every device. If
            // parsing fails, the slider stays where it is, but the label still shows the raw text.
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed))
                slider.DOValue(parsed, 1);
            
            sliderValue.text = value + "%";
        }
    }
}
