/*
 * Shows one player's row of box score figures in text fields, filled from two separate messages:
 * the player record supplies the name, and the box score supplies the numbers.
 */
using TaldeVik.Customization;
using TaldeVik.Utils;
using SolveTor.BrilaRenBasketballStatsAPI;
using TMPro;
using UnityEngine;

namespace TaldeVik.UI
{
	public class PlayerStatLineView : PlayerStatLineViewBase
	{
		/// <summary>
		/// Placeholder for emptied numeric fields; the name field is set to an empty string
		/// instead.
		/// </summary>
		private const string ClearValue = "-";
		[SerializeField] private PlayerStatLineDisplayData playerStatLine;

		public override void ClearLine()
		{
			UnityUtils.SetUITextIfChanged(ref playerStatLine.name, string.Empty);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.min, ClearValue);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.FGM_A, ClearValue);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.ThreeFGM_A, ClearValue);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.reb, ClearValue);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.ast, ClearValue);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.stl, ClearValue);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.pts, ClearValue);
		}

		/// <summary>
		/// A null box score logs a warning and leaves the current texts as they are.
		/// </summary>
		public override void Receive(BrileVexGamePlayerBoxscore data)
		{
			if (data == null)
			{
				Debug.LogWarning("Player scores are not available.");
				return;
			}

			// Only the time of day of the playing time counts, and total minutes are rounded to a
			// whole number, so 00:34:40 gives 34.67 and shows "35".
			var dateTime = System.Convert.ToDateTime(data.Time);
			var timeSpan = dateTime.TimeOfDay;
			var minutes = timeSpan.TotalMinutes.ToString("F0");
			var fieldGoalmade = data.FGMade.ToString();
			var fieldGoalAttempted = data.FGAttempted.ToString();
			var threePointmade = data.ThreePointMade.ToString();
			var threePointAttempted = data.ThreePointAttempted.ToString();
			var rebounds = data.Rebounds.ToString();
			var assist = data.Assists.ToString();
			var steals = data.Steals.ToString();
			var points = data.Points.ToString();

			UnityUtils.SetUITextIfChanged(ref playerStatLine.min, minutes);
			// Made and attempted are joined with a dash, so 5 made of 12 attempted shows "5-12".
			UnityUtils.SetUITextIfChanged(ref playerStatLine.FGM_A, fieldGoalmade + '-' + fieldGoalAttempted);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.ThreeFGM_A, threePointmade + '-' + threePointAttempted);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.reb, rebounds);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.ast, assist);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.stl, steals);
			UnityUtils.SetUITextIfChanged(ref playerStatLine.pts, points);
		}

		public override void Receive(BrileVexPlayer playerInfo)
		{
			if (playerInfo == null)
			{
				Debug.LogWarning("Player info is not available.");
				return;
			}

			// Only the last name is shown.
			UnityUtils.SetUITextIfChanged(ref playerStatLine.name, playerInfo.lastName);
		}

		/// <summary>
		/// Serialized holder for the row's text fields, assigned in the inspector;
		/// SetUITextIfChanged takes each field by ref.
		/// </summary>
		[System.Serializable]
		public class PlayerStatLineDisplayData
		{
			public TextMeshProUGUI name;
			public TextMeshProUGUI min;
			public TextMeshProUGUI FGM_A;
			public TextMeshProUGUI ThreeFGM_A;
			public TextMeshProUGUI reb;
			public TextMeshProUGUI ast;
			public TextMeshProUGUI stl;
			public TextMeshProUGUI pts;
		}
	}
}
