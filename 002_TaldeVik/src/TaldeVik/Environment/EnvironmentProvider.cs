/*
 * Holds the current content and content video as reactive properties that other components
 * subscribe to. Loading by id looks the content up in the repository, ignores null results and
 * passes the rest to LoadContent(Content). That method selects the first video or builds a blank
 * one. Each change first saves the old value into the matching Previous property. It then
 * force-notifies, so subscribers rerun even when the same item is loaded again.
 */
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using System;
using System.Linq;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment
{
	public class EnvironmentProvider : IEnvironmentProvider, IDisposable
	{
		[Inject] private IContentRepository contentRepository = null;
		[Inject] private Content defaultContent;

		private ReactiveProperty<Content> 		currentContent = new ReactiveProperty<Content>();
		private ReactiveProperty<ContentVideo> 	currentContentVideo = new ReactiveProperty<ContentVideo>();

		//---------------------------------------------------------------------
		//Access
		//---------------------------------------------------------------------
		public IReadOnlyReactiveProperty<Content> CurrentContent => currentContent;
		public IReadOnlyReactiveProperty<ContentVideo> CurrentContentVideo => currentContentVideo;

		public Content PreviousContent { get; private set; }
		public ContentVideo PreviousContentVideo { get; private set; }

		//---------------------------------------------------------------------
		public IObservable<bool> LoadDefaultEnvironment()
		{
			Debug.Log("[EnvironmentProvider] Loading the default environment");
			// Plain assignment notifies subscribers only if the value actually changes, unlike the
			// force-notify used by the other loaders.
			return defaultContent.ModelBuilder.Build(defaultContent.id).Do((_) => { currentContent.Value = defaultContent; currentContentVideo.Value = defaultContent.ContentVideos.FirstOrDefault(); });
		}

		public void LoadContent(string contentId)
		{
			Debug.Log("LOAD ENVIRONEMNT: " + contentId);

			contentRepository.Find(new ContentIdSpec(contentId))
				.Where(content => content != null)
				.Debug("Content Found")
				.Subscribe(LoadContent);
		}

		public void LoadContent(Content content)
		{
			try
			{
				PreviousContent = currentContent.Value;
				currentContent.SetValueAndForceNotify(content);

				if (content.ContentVideos.Count > 0)
				{
					LoadContentVideo(content.ContentVideos.FirstOrDefault());
				}
				else
				{
					Debug.LogWarning("[LoadContent] There is no video associated with this content: " + content.id);
					// Content with no videos still pushes a video, so subscribers keyed on the
					// video still run. Its ContentId and VideoId both equal the content id.
					ContentVideo blankContentVideo = new ContentVideo();
					blankContentVideo.ContentId = content.id;
					blankContentVideo.VideoId = content.id;

					LoadContentVideo(blankContentVideo);
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		public void LoadContentVideo(string contentVideoId)
		{
			// An id that matches no video in the current content pushes null.
			LoadContentVideo(CurrentContent.Value.ContentVideos.FirstOrDefault(c => c.VideoId == contentVideoId));
		}

		public void LoadContentVideo(ContentVideo contentVideo)
		{
			PreviousContentVideo = currentContentVideo.Value;
			currentContentVideo.SetValueAndForceNotify(contentVideo);
		}

		public void Dispose()
		{
		}
	}
}
