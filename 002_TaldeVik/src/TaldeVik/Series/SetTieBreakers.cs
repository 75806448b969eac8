/*
 * Writes up to five per-set tiebreak values into five labels. It reads the tiebreaker fields of
 * the same score entry that SetScore reads for games. A null field leaves its label unchanged, so
 * the caller clears the row first.
 */
using TaldeVik;
using TaldeVik.Customization;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class SetTieBreakers : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tieBreaker1;
        [SerializeField] private TextMeshProUGUI tieBreaker2;
        [SerializeField] private TextMeshProUGUI tieBreaker3;
        [SerializeField] private TextMeshProUGUI tieBreaker4;
        [SerializeField] private TextMeshProUGUI tieBreaker5;


        /// <summary>
        /// Example: only tiebreaker_set2 "5" set fills label two with 5 and leaves the other four
        /// labels unchanged.
        /// </summary>
        public void SetData(RGTeamScoreDataClass tieBreakers)
        {
            if (tieBreakers.tiebreaker_set1 != null)
            {
                tieBreaker1.SetText(tieBreakers.tiebreaker_set1);
            }
            if (tieBreakers.tiebreaker_set2 != null)
            {
                tieBreaker2.SetText(tieBreakers.tiebreaker_set2);
            }
            if (tieBreakers.tiebreaker_set3 != null)
            {
                tieBreaker3.SetText(tieBreakers.tiebreaker_set3);
            }
            if (tieBreakers.tiebreaker_set4 != null)
            {
                tieBreaker4.SetText(tieBreakers.tiebreaker_set4);
            }
            if (tieBreakers.tiebreaker_set5 != null)
            {
                tieBreaker5.SetText(tieBreakers.tiebreaker_set5);
            }
        }

        /// <summary>
        /// All five labels must be assigned, because none is checked before SetText.
        /// </summary>
        public void Reset()
        {
            tieBreaker1.SetText(string.Empty);
            tieBreaker2.SetText(string.Empty);
            tieBreaker3.SetText(string.Empty);
            tieBreaker4.SetText(string.Empty);
            tieBreaker5.SetText(string.Empty);
        }
    }
}
