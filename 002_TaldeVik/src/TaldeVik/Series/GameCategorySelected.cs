/*
 * Fills a dropdown with the names of the tournament draw formats and writes the selected format's
 * URL into the shared draw tab state; receiving the data selects the first format right away.
 */
using SolveTor.WelnoNexTennisDataAPI;
using UnityEngine;
using System.Collections.Generic;
using  UnityEngine.UI;
using  Zenject;

namespace Taldevik.Series
{
	public class GameCategorySelected : MonoBehaviour
	{
		public const int maxNumFormats = 5;
		[SerializeField] private Dropdown dropDown;
		[SerializeField] private RectTransform selectedImage;
		[SerializeField] private Transform round1;

		public GameObject loader;
		public GameObject root;

		public List<string> gameCategory = new List<string>(maxNumFormats);
		[Inject] RGDRawTabState rgDRawTabState;

		RGTournamentDrawData[] _data;
		
		
		public void ReceiveCategory(RGTournamentDrawData[] data)
		{
			_data = data;

			if (_data.Length > 0)
			{
				rgDRawTabState.SetCurrentFormatUrl(_data[0].url);
			}
			
			// Names are appended in array order, so dropdown option N refers to _data[N] when
			// OnGameCategorySelected looks up the URL.
			foreach (var rgTournamentDrawData in data)
			{
				gameCategory.Add(rgTournamentDrawData.name);
			}

			dropDown.AddOptions(gameCategory);
		}

		public void OnGameCategorySelected(int index)
		{
			// Moves the selection highlight under the round1 transform at zero offset before
			// switching formats.
			selectedImage.SetParent(round1);
			selectedImage.anchoredPosition = new Vector3(0,0,0);
		
			rgDRawTabState.SetCurrentFormatUrl(_data[index].url);
		}

	}
}
