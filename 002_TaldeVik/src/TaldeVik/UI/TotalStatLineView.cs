/*
 * Shows one totals line of a player box score. Receive turns the counts into strings and writes
 * them to the line's text fields, pairing made and attempted shots as made-attempted, and
 * ClearLine writes a dash to every field. SetBackground only toggles the row's background image.
 */
using TaldeVik.Customization;
using SolveTor.BrilaRenBasketballStatsAPI;
using TaldeVik.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
    public class TotalStatLineView : MonoBehaviour, IReceiver<BrileVexGamePlayerBoxscoreTotal>
    {
        [SerializeField]
        private TotalstatLineDisplayData playerStatLine;

        [SerializeField]
        private Image background;

        const string ClearValue = "-";

        /// <summary>
        /// Serializable so the text fields can be grouped and assigned in the Inspector.
        /// </summary>
        [System.Serializable]
        public class TotalstatLineDisplayData
        {
	        public TextMeshProUGUI min;
            public TextMeshProUGUI FGM_A;
            public TextMeshProUGUI ThreeFGM_A;
            public TextMeshProUGUI reb;
            public TextMeshProUGUI ast;
            public TextMeshProUGUI stl;
            public TextMeshProUGUI pts;
        }

        public void SetBackground(bool show)
        {
            background.enabled = show;
        }

        /// <summary>
        /// Every field, minutes included, gets the dash.
        /// </summary>
        public void ClearLine()
        {
	        UnityUtils.SetUITextIfChanged(ref playerStatLine.min, ClearValue);
	        UnityUtils.SetUITextIfChanged(ref playerStatLine.FGM_A, ClearValue);
	        UnityUtils.SetUITextIfChanged(ref playerStatLine.ThreeFGM_A, ClearValue);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.reb, ClearValue);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.ast, ClearValue);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.stl, ClearValue);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.pts, ClearValue);
        }

        public void Receive(BrileVexGamePlayerBoxscoreTotal data)
        {
	        // The minutes field always receives an empty string; no value from the data is used
	        // for it.
	        var min = string.Empty;
	        var FGM = data.FGMade.ToString();
	        var FGA = data.FGAttempted.ToString();
	        var ThreePTFGM = data.ThreePointMade.ToString();
			var ThreePTFGA = data.ThreePointAttempted.ToString();
	        var reb = data.Rebounds.ToString();
	        var ast = data.Assists.ToString();
	        var stl = data.Steals.ToString();
	        var pts = data.Points.ToString();
	        
            //Unity text mesh doesn't like string.Format nor string interpolation 
            UnityUtils.SetUITextIfChanged(ref playerStatLine.min, min);
            // Adding a char to a string concatenates it, e.g. 5 made and 12 attempted give 5-12.
            UnityUtils.SetUITextIfChanged(ref playerStatLine.FGM_A, FGM + '-' + FGA);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.ThreeFGM_A, ThreePTFGM + '-' + ThreePTFGA);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.reb, reb);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.ast, ast);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.stl, stl);
            UnityUtils.SetUITextIfChanged(ref playerStatLine.pts, pts);
        }
    }
}
