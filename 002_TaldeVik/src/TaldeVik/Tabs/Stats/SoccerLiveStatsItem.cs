/*
 * Displays one stat for the home and away teams by subscribing to StatsState.StatsList and keeping
 * the entries whose name and group match the configured stat. On each list update it first sums
 * the values of all matching entries into total. It then updates the text and slider of the team
 * whose id equals each entry's group_id. Each slider shows that team's value as a fraction of the
 * summed total.
 */
using DG.Tweening;
using TaldeVik.States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using System;
using System.Linq;

namespace TaldeVik.Tabs.Stats {
    public class SoccerLiveStatsItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI homeTeamStatText;
        [SerializeField] private Slider homeTeamSlider;
        [SerializeField] private TextMeshProUGUI awayTeamStatText;
        [SerializeField] private Slider awayTeamSlider;
        /// <summary>
        /// Acts as a template: only its name and group are compared against incoming stats.
        /// </summary>
        [SerializeField] private TaldeVik.Stats.Stats stats;
        [SerializeField] private bool hasPercent;
        [Inject] private StatsState statsState;

        /// <summary>
        /// Sum of all matching values from the latest list. It is recomputed before that list's
        /// entries reach UpdateUI, and GetPercentage divides by it.
        /// </summary>
        float total = 0f;
        IDisposable disposable = null;

        void SubscribeToStats (string homeId, string awayId)
        {
            // Disposing the earlier subscription means a repeated SetTeamIds call replaces the
            // team ids rather than adding a second subscription.
            if (disposable != null)
            {
                disposable.Dispose();
            }

            disposable = statsState.StatsList
                .TakeUntilDestroy(this)
                .Where(list => list != null)
                .Select(list => list.Where(item => item.name == this.stats.name && item.group == this.stats.group))
                .Do(list => 
                    total = list.Aggregate(0f, (acc, item) => {
                    // An unparseable value counts as zero, and AllowThousands reads "1,200" as
                    // 1200.
                    float val;
                    if (!float.TryParse(item.value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out val))
                        val = 0;
                    return acc + val;
                }))
                .SelectMany(list => list)
                .Subscribe(stats => {
                    // Entries that match neither team id are not displayed, but they still count
                    // toward total.
                    if (stats.group_id == homeId)
                    {
                        UpdateUI(homeTeamStatText, homeTeamSlider, stats, hasPercent);
                    }
                    else if (stats.group_id == awayId)
                    {
                        UpdateUI(awayTeamStatText, awayTeamSlider, stats, hasPercent);
                    }
                });
        }

        public void SetTeamIds(string homeTeamId,
            string awayTeamId)
        {
            SubscribeToStats(homeTeamId, awayTeamId);
        }

        /// <summary>
        /// For example, values "3" and "1" give a total of 4, so the home slider moves to 0.75 and
        /// the away slider to 0.25. With a total of 0, both move to 0.
        /// </summary>
        private float GetPercentage(string val)
        {
            if (total > 0)
            {
                float parsedValue;
                if (!float.TryParse(val, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parsedValue))
                    parsedValue = 0;
                    return parsedValue / total;
            }

            return 0.0f;
        }

        void UpdateUI(TextMeshProUGUI text, Slider slider, TaldeVik.Stats.Stats stat, bool hasPercent)
        {
            // The label shows the raw string, with a percent sign added when hasPercent is set.
            text.text = stat.value + (hasPercent ? "%" : string.Empty);
            slider.DOValue(GetPercentage(stat.value), 1);
        }
    }
}
