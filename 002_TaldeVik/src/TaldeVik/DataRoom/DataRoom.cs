/*
 * Loads data-room results for the current content. For each non-null content item, its
 * "data-room-url" link is fetched as ElementData, and the results are dispatched to DataRoomState
 * as a new list.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data;
using TaldeVik.Environment;
using TaldeVik.States;
using TaldeVik.Utils;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.DataRoom
{
	public class DataRoom : MonoBehaviour
	{
		[Inject] public DataRoomState dataRoomState;
		[Inject] public Redux.Store store;
		[Inject] EnvironmentProvider environmentProvider;

		public List<Results> dataList = new List<Results>();

		private void Start()
		{
			environmentProvider
				.CurrentContent
				.Where(game => game != null)
				.TakeUntilDestroy(this)
				.Select(game => game.urls?.FirstOrDefault(urlAsset => urlAsset.rel == "data-room-url")?.href)
				.Where(url => !string.IsNullOrEmpty(url))
				.SelectMany(url => FetchUtils<ElementData>.Fetch(url)
					.CatchIgnore((System.Exception ex) =>
					{
						// Logging here ends only the failed inner fetch. The outer content stream
						// keeps running, so later content changes still fetch.
						Debug.Log("Exception " + ex.Message);
					}))
				.Where(data => data != null)
				.Subscribe(data => {
					// A fresh list each time gives the reactive resultsList a new reference, so it
					// notifies even when the rows are identical.
					dataList = new List<Results>();
					for (int i = 0; i < data.results.Length; ++i)
					{
						dataList.Add(data.results[i]);
					}

					store.Dispatch(new States.DataRoomUIActions.SetResultList(dataList), dataRoomState);
				});

		}
	}
}
