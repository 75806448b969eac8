/*
 * Serializable record of the portrait and flag URLs, names and rank of one tennis player, with
 * rank kept as text.
 */
using UnityEngine;
using TaldeVik;

namespace SolveTor.WelnoNexTennisDataAPI {
	[System.Serializable]
	public class RGPlayerPortraitData {
		public string portraitURL;
		public string flagURL;
		public string firstName;
		public string lastName;
		public string playerRank;
	}
}
