/*
 * Writes up to five per-set game counts from one team's score entry into five labels. A null set
 * field leaves its label unchanged. RGDrawTemplate clears the row before calling SetData, which
 * stops old counts from showing through.
 */
using TaldeVik;
using TaldeVik.Customization;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class SetScore : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI score1;
        [SerializeField] private TextMeshProUGUI score2;
        [SerializeField] private TextMeshProUGUI score3;
        [SerializeField] private TextMeshProUGUI score4;
        [SerializeField] private TextMeshProUGUI score5;


        /// <summary>
        /// Example: games_set1 "6", games_set2 "4" and the rest null put 6 and 4 in labels one and
        /// two, and leave labels three to five as they were.
        /// </summary>
        public void SetData(RGTeamScoreDataClass scores)
        {
            if (scores.games_set1 != null)
            {
                score1.SetText(scores.games_set1);
            }
            if (scores.games_set2 != null)
            {
                score2.SetText(scores.games_set2);
            }
            if (scores.games_set3 != null)
            {
                score3.SetText(scores.games_set3);
            }
            if (scores.games_set4 != null)
            {
                score4.SetText(scores.games_set4);
            }
            if (scores.games_set5 != null)
            {
                score5.SetText(scores.games_set5);
            }
        }

        /// <summary>
        /// Unlike the Reset methods of the name widgets, this one has no null checks, so all five
        /// labels must be assigned.
        /// </summary>
        public void Reset()
        {
            score1.SetText(string.Empty);
            score2.SetText(string.Empty);
            score3.SetText(string.Empty);
            score4.SetText(string.Empty);
            score5.SetText(string.Empty);
        }
    }
}
