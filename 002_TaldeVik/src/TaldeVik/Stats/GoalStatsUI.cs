/*
 * Shows a live stat value as plain TextMeshPro text, replacing it on each SetValue call and
 * logging an error if no text is assigned.
 */
using TMPro;
using UnityEngine;

namespace TaldeVik.Stats
{
    public class GoalStatsUI : MonoBehaviour, ILiveStatsUI
    {
        [SerializeField]
        private TextMeshProUGUI text = null;

        public void SetValue(string value)
        {
            if (text != null)
            {
                text.text = value;
            } else
            {
                Debug.LogError("[GoalStatsUI] Text asset is missing");
            }
        }
    }
}
