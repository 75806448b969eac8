/*
 * Shows one team stat as a home and away pair of texts, with optional fill images for a bar-style
 * comparison.
 */
using TaldeVik.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
	public class TeamStatsFieldDisplay : MonoBehaviour
	{
		private const string ClearValue = "-";
		
		[SerializeField]
		private Image homefillImage;
		[SerializeField]
		private Image awayfillImage;
		[SerializeField]
		private TextMeshProUGUI homeTeamStat;
		[SerializeField]
		private TextMeshProUGUI awayTeamStat;

		/// <summary>
		/// Texts are written through SetUITextIfChanged; the int overload formats its values with
		/// ToString and forwards them here.
		/// </summary>
		public void SetTeamStats(string homeStat, string awayStat)
		{
			UnityUtils.SetUITextIfChanged(ref homeTeamStat, homeStat);
			UnityUtils.SetUITextIfChanged(ref awayTeamStat, awayStat);
		}
		
		public void SetTeamStats(int homeStat, int awayStat)
		{
			SetTeamStats(homeStat.ToString(), awayStat.ToString());
		}

		/// <summary>
		/// Either fill image may be left unassigned, and Unity's null check skips it. Values go
		/// straight to Image.fillAmount, which keeps them in the range 0 to 1.
		/// </summary>
		public void SetFill(float homeFill, float awayFill)
		{
			if (homefillImage)
				homefillImage.fillAmount = homeFill;
			if (awayfillImage)
				awayfillImage.fillAmount = awayFill;
		}

		public void SetFillColor(Color homeFillColor, Color awayFillColor)
		{
			if (homefillImage)
				homefillImage.color = homeFillColor;
			if (awayfillImage)
				awayfillImage.color = awayFillColor;
		}

		/// <summary>
		/// When cleared, both sides show a dash rather than zero.
		/// </summary>
		public void ClearTeamStats()
		{
			UnityUtils.SetUITextIfChanged(ref homeTeamStat, ClearValue);
			UnityUtils.SetUITextIfChanged(ref awayTeamStat, ClearValue);
		}
	}
}
