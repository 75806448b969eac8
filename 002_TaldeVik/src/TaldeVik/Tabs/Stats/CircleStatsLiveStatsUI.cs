/*
 * Animated ILiveStatsUI that ignores repeats of the current value. A new value shakes the
 * background, tweens the text to it over one second and, when the value parses as an
 * invariant-culture float, tweens the pie chart fill to that number.
 */
using DG.Tweening;
using TaldeVik.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Tabs.Stats
{
    public class CircleStatsLiveStatsUI : MonoBehaviour, ILiveStatsUI
    {
        [SerializeField]
        private Text stats = null;

        [SerializeField]
        private Image pieChart = null;
        
        [SerializeField]
        private Transform background = null;
        
        private string currentValue = string.Empty;

        public void SetValue(string value)
        {
            if (currentValue != value)
            {
                currentValue = value;
                if (background != null)
                {
                    background.DOShakeScale(1f, strength: 0.10f, vibrato: 5, randomness: 10, fadeOut:true);
                }
                if (stats != null)
                {
                    stats.DOText(value, 1f, true);
                }
                if (pieChart != null)
                {
                    // The parsed number is used directly as the fill amount, so "0.75" fills three
                    // quarters; text that does not parse leaves the fill unchanged.
                    if (float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float fill))
                    {
                        pieChart.DOFillAmount(fill, 1f);
                    }
                }
            }
        }
    }
}
