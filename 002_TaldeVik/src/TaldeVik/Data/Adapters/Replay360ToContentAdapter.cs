/*
 * Converts a replay database into Content items for 360 playback. It uses only the first replay
 * category, and each video's first POV supplies the single ContentVideo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data.Repositories;
using SolveTor;

namespace TaldeVik.Data.Adapters
{
	public class Replay360ToContentAdapter
	{
		public static IList<Content> Change(ReplayDatabase fromType)
		{
			// Only elements[0] is read, so other categories are ignored and an empty category list
			// throws.
			return fromType.replayCategories.elements[0].videos.Select(video =>
			{
				var content = new Content
				{
					requires_auth = false,
					id = video.id,
					state = "on-demand",
					image_assets = new List<ImageAsset>
					{
						new ImageAsset
						{
							// Both aspect-ratio background keys point at the same icon URL.
							key = "cdi-background-image-16x9",
							url = video.iconURL
						},

						new ImageAsset
						{
							key = "cdi-background-image-4x3",
							url = video.iconURL
						}
					},

					text_assets = new List<TextAsset>
					{
						new TextAsset
						{
							key = "cdi-title-b",
							text = video.name
						},

						new TextAsset
						{
							key = "cdi-title-a",
							text = "360"
						}
					},
				};

				// Each video needs at least one POV; indexing an empty list throws.
				var pov = video.povs[0];

				content.ContentVideos = new List<ContentVideo>
				{
					new ContentVideo
					{
						ContentId = video.id,
						VideoId = pov.id,
						Type = "360",
						Videos = new VideoData[] {pov.videoData}
					}
				};

				return content;
			}).ToList();
		}
	}
}
