/*
 * Shows details of the selected match. Every non-null matchURL from DataRoomState switches the
 * panel to its loaders and fetches EsportsMatchData. DisplayMatchData then fills the logos,
 * tournament, date and team rows, while a failed fetch shows the placeholder instead.
 */
using System;
using System.Globalization;
using TaldeVik.Core;
using TaldeVik.States;
using TaldeVik.Utils;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.DataRoom
{
	public class DataRoomRightPanelView : MonoBehaviour
	{
		[SerializeField] private GameObject rightPanel;

		[SerializeField] private GameObject leftPanel;

		[SerializeField] private GameObject placeholderImage;

		[SerializeField] private GameObject rightLoader;

		[SerializeField] private GameObject leftLoader;

		[SerializeField] private URLImage backgroundImageLeft;

		[SerializeField] private URLImage backgroundImageRight;

		[SerializeField] private URLImage gameLogo;

		[SerializeField] private TextMeshProUGUI matchInfos;

		[SerializeField] private TextMeshProUGUI date;

		[Serializable]
		private class Teams
		{
			public TextMeshProUGUI teamName;

			public TextMeshProUGUI score;

			public URLImage location;

			public TextMeshProUGUI winRate;

			public TextMeshProUGUI winStreak;
		}

		[Inject]
		public DataRoomState matchDetails;

		[SerializeField]private Teams[] teamList;
		
		public void Start()
		{
			// matchURL starts as null, so the filter skips the initial value, and setting the same
			// URL again does not re-notify. A fetch is abandoned once matchURL changes to a
			// different URL, so a slow earlier response cannot overwrite a newer selection.
			matchDetails.matchURL
				.Where(matchURL => matchURL != null)
				.TakeUntilDestroy(this)
				.Do(_ =>
				{
					leftLoader.SetActive(true);
					rightLoader.SetActive(true);
					placeholderImage.SetActive(false);
					rightPanel.SetActive(false);
					leftPanel.SetActive(false);
				})
				.SelectMany((matchURL) =>
					FetchUtils<EsportsMatchData>.Fetch(matchURL)
						.TakeUntil(matchDetails.matchURL.Where(url => url != matchURL))
						.CatchIgnore((System.Exception ex) =>
						{
							// After a failed fetch, only the placeholder remains visible.
							leftPanel.SetActive(false);
							placeholderImage.SetActive(true);
							rightPanel.SetActive(false);
							rightLoader.SetActive(false);
							leftLoader.SetActive(false);
						})
				)
				.Subscribe(data => { DisplayMatchData(data); });
		}

		public void DisplayMatchData(EsportsMatchData matchDetails)
		{
			SetLogos(matchDetails);

			leftPanel.SetActive(true);
			rightLoader.SetActive(false);
			leftLoader.SetActive(false);
			rightPanel.SetActive(true);

			// teamList needs at least as many entries as the match has teams, in the same order.
			for (int j = 0; j < matchDetails.teams.Length; j++)
			{
				SetTeamData(matchDetails.teams[j], j);
			}
		}

		public void SetLogos(EsportsMatchData data)
		{
			SetLeftPanelData(data);

			backgroundImageLeft.SetImage(data.matchupLeftImage);
			backgroundImageRight.SetImage(data.matchupRightImage);
		}

		public void SetTeamData(TeamsData data, int index)
		{
			teamList[index].teamName.SetText(data.name);

			teamList[index].score.SetText(data.score);

			// Win rate and streak are written only for teams without players; otherwise those
			// fields keep their previous text.
			if (data.players == null || data.players.Length == 0)
			{
				teamList[index].winRate.SetText(data.winRate.ToString());
				teamList[index].winStreak.SetText(data.winStreak.ToString());
			}
		}

		public void SetLeftPanelData(EsportsMatchData data)
		{
			gameLogo.SetImage(data.gameLogoImage);
			matchInfos.SetText(data.tournamentName);
			DateTime scheduledDate;
			// Uses the same date trim as the list rows: "Mon, 15 Jun 2020 21:15:00 GMT" becomes
			// "15 Jun 2020". A failed parse leaves the previous date text.
			if (DateTime.TryParse(data.scheduledAt, out scheduledDate))
			{
				CultureInfo cultureInfo = new CultureInfo("fr-FR");
				string val = scheduledDate.ToString("r", cultureInfo);
				string title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(val);
				date.text = title.Substring(5, 11);
			}
		}
	}
}
