/*
 * Flattens every category of a replay database into auth-required Content items, one per video.
 * Each video's first POV sets the content id, the live or on-demand state, and its single 2D
 * screen video. Every item gets the same game, POV and replay links from the game's main menu
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data.Repositories;
using SolveTor;
using SolveTor.ZENTATIADataClass;

namespace TaldeVik.Data
{
	public static class ZENTATIAReplayToContentAdapter
	{
		public static IList<Content> Change(ZENTATIAGameDataClass zentatiaGame, ReplayDatabase fromType)
		{
			var list = new List<Content>();

			foreach (var category in fromType.replayCategories.elements)
			{
				foreach (var replayJsonVideo in category.videos)
				{
                    // Creating list of Content with each having only 1 POV 2.5
					var pov = replayJsonVideo.povs.FirstOrDefault();

					var content = new Content
					{
						requires_auth = true,
						id = pov.id,
						state = pov.videoData.isLive ? "live" : "on-demand"
					};
					// These links are identical for every content item because they come from the
					// game, not from the replay.
					content.urls = new List<UrlAsset>
					{
						new UrlAsset
						{
							rel = "game",
							href = zentatiaGame.main_menu_game.url
						},
						new UrlAsset
						{
							rel = "povs",
							href = zentatiaGame.main_menu_game.povsURL
						},
						new UrlAsset
						{
							rel = "replay",
							href = zentatiaGame.main_menu_game.replaysURL
						},
					};

					content.image_assets = new List<ImageAsset>
					{
						new ImageAsset
						{
							key = "cdi-background-image-16x9",
							url = replayJsonVideo.iconURL
						},
                    
						new ImageAsset
						{
							key = "cdi-background-image-4x3",
							url = replayJsonVideo.iconURL
						}
					};

					content.text_assets = new List<TextAsset>
					{
						new TextAsset
						{
							key = "cdi-title-a",
							text = replayJsonVideo.name
						},
						new TextAsset
						{
							key = "cdi-subtitle-a",
							text = replayJsonVideo.GetCallsign()
						},
					};

					// Copies the keywords into a new list, so adding or removing entries on the
					// content does not change the video's collection.
					content.keywords = new List<Keyword>(replayJsonVideo.keywords);

					// Adds to the existing ContentVideos list rather than replacing it, and tags
					// the video with the "zentatia_epg" token type.
					content.ContentVideos.Add(new ContentVideo
					{
						VideoId = pov.id,
						ContentId = content.id,
						Type = "2dScreen",
						Videos = new VideoData[] {pov.videoData},
						TokenType = "zentatia_epg"
					});

					list.Add(content);
				}
			}

			return list;
		}
	}
}
