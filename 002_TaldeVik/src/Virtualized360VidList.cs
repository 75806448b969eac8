/*
 * Fills a paged, virtualized list of 360 videos from the replay database. Once the database
 * arrives, every video of every category is flattened into one array of data-source items holding
 * a formatted duration, icon URL, name, and a play action that asks the launcher to play the first
 * POV's video. On the first load the list and page counter are set up and the scroll events are
 * hooked to page flips. Later loads only swap the data source. ListItem holds one row's widgets,
 * and DataSourceItem.Activate writes an item's values into such a row.
 */
using TaldeVik.Services;
using TaldeVik.UI;
using TaldeVik.Utils;
using TaldeVik;
using System;
using System.Collections.Generic;
using TaldeVik.Services.VrInput;
using SolveTor;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

// This is a virtualized scroll view for videos.
public class Virtualized360VidList : MonoBehaviour
{
	/// <summary>
	/// Widget references for one reusable row. Its scroll animation hooks do nothing.
	/// </summary>
	[Serializable]
	class ListItem : VirtualizedList.IListItem
	{
		public GameObject animRoot;
		public Text timeLeftLabel;
		public Button thumbnailButton;
		public Button button;
		public Text description;
		public TaldeVik.Core.URLImage thumbnail;

		public override GameObject GetRootObject()
		{
			return animRoot;
		}

		public override void PreScrollAnim()
		{
		}

		public override void PostScrollAnim()
		{
		}
	}

	[Serializable]
	public class DataSourceItem : VirtualizedList.IDataSourceItem
	{
		public string imageURL;
		public string duration;
		public string description;
		public Action clickThumbnailAction;
		public Action playButtonAction;

		/// <summary>
		/// Writes this item into the given row and clears text when a value is null, so no earlier
		/// text stays on the row.
		/// </summary>
		public override void Activate(VirtualizedList.IListItem listItemBase)
		{
			// The cast throws if a row of another list item type is passed.
			ListItem listItem = (ListItem)listItemBase;

			if (duration != null)
			{
				listItem.timeLeftLabel.text = duration;
			}
			else
			{
				listItem.timeLeftLabel.text = string.Empty;
			}

			if (description != null && listItem.description != null)
			{
				listItem.description.text = description;
			}
			else if (listItem.description != null)
			{
				listItem.description.text = string.Empty;
			}

			if (listItem.thumbnailButton != null)
			{
				// Clearing the listeners before adding one keeps a reused row from stacking
				// handlers, which would launch several videos on one click.
				listItem.thumbnailButton.onClick.RemoveAllListeners();
				listItem.thumbnailButton.onClick.AddListener(() =>
				{
					if (clickThumbnailAction != null)
					{
						clickThumbnailAction();
					}
				});
			}

			if (listItem.button != null)
			{
				listItem.button.onClick.RemoveAllListeners();
				listItem.button.onClick.AddListener(() =>
				{
					if (playButtonAction != null)
					{
						playButtonAction();
					}
				});
			}

			if (listItem.thumbnail != null)
			{
				// A null or empty URL leaves whatever image the thumbnail already shows.
				if (string.IsNullOrEmpty(imageURL) == false)
				{
					listItem.thumbnail.SetImage(imageURL);
				}
			}


		}
	}

	private static int IsSelectedHash = Animator.StringToHash("isSelected");

	[SerializeField]
	Video360Launcher launcher;

	[SerializeField]
	VirtualizedList virtualizedList;
	
	[SerializeField]
	ListItem[] listItems = default(ListItem[]);

	DataSourceItem[] dataSourceItems;

	[SerializeField]
	TaldeVik.UI.PageCounterIndicator pageCounter;

	/// <summary>
	/// Set after the first database load so later loads refresh data instead of re-running Init and
	/// adding the page handlers again.
	/// </summary>
	bool isInitialized;

	void Start()
	{
		// The lounge lists the 360 videos that Launch360Lounge loaded into the replay database.
		ReplayDataManager.instance.Subscribe("replayCategories", HandleReplayDatabaseLoaded);
	}

	void HandleReplayDatabaseLoaded(SolveTor.Database database)
	{
		InitVirtualizedList((SolveTor.ReplayDatabase)database);
	}

	void OnDestroy()
	{
		ReplayDataManager.instance.Unsubscribe("replayCategories", HandleReplayDatabaseLoaded);
		virtualizedList.OnScrollNext -= pageCounter.FlipPage(true);
		virtualizedList.OnScrollPrev -= pageCounter.FlipPage(false);
	}

	/// <summary>
	/// A thumbnail click does the same as the play button. The lambda reads playButtonAction only
	/// when clicked, so it uses whatever value the item holds at that moment.
	/// </summary>
	Action ClickThumbnailAction(DataSourceItem dataSource)
	{
		return () =>
		{
			dataSource.playButtonAction();
		};
	}

	public void InitVirtualizedList(SolveTor.ReplayDatabase replayDatabase)
	{
		List<ReplayVideo> replayVideos = new List<ReplayVideo>();
		List<string> categoriesNames = new List<string>();

		// For example, category A with videos a1 and a2 plus category B with b1 gives replayVideos
		// [a1, a2, b1] in that order.
		foreach (SolveTor.ReplayCategory replayCategory in replayDatabase.replayCategories.elements)
		{
			for (int i = 0; i < replayCategory.videos.Length; i++)
			{
				replayVideos.Add(replayCategory.videos[i]);
				categoriesNames.Add(replayCategory.name);
			}
		}

		dataSourceItems = new DataSourceItem[replayVideos.Count];

		for (int i = 0; i < dataSourceItems.Length; i++)
		{
			DataSourceItem dataSource = new DataSourceItem();
			dataSourceItems[i] = dataSource;

			// Only the first POV is used, so a video with an empty povs array throws here.
			int duration = replayVideos[i].povs[0].videoData.duration;

			dataSource.duration = TimeUtils.FormatDurationString(duration);
			dataSource.imageURL = replayVideos[i].iconURL;
			dataSource.description = replayVideos[i].name;

			VideoData videoData = replayVideos[i].povs[0].videoData;

			// No-op hooks pass the controller's null checks and record nothing.
			System.Action recordPlayAnalytics = delegate () {}; // set default value
			System.Action<double> recordEndAnalytics = delegate(double timeSpentInVideoPlayback) {}; // set default value
			
			// videoData is declared inside the loop, so each closure captures its own video rather
			// than the last one.
			dataSource.playButtonAction = () =>
			{
				launcher.Launch360Video(videoData, recordPlayAnalytics, recordEndAnalytics);
			};

			dataSource.clickThumbnailAction = ClickThumbnailAction(dataSource);
		}

		if (!isInitialized)
		{
			virtualizedList.Init(listItems, dataSourceItems);
			// The page counter gets the total video count and the number of visible rows.
			pageCounter.SetupPageCounter(replayVideos.Count, listItems.Length);
			pageCounter.ChangePage(0);
			virtualizedList.OnScrollNext += pageCounter.FlipPage(true);
			virtualizedList.OnScrollPrev += pageCounter.FlipPage(false);
			isInitialized = true;

		}
		else
		{
			// A reload swaps only the data, so the scroll events stay subscribed once.
			virtualizedList.RefreshDataSource(dataSourceItems);
		}
	}
}
