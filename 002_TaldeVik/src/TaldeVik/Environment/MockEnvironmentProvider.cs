/*
 * Implements IEnvironmentProvider with reactive state only. LoadContent logs and assigns the
 * current content, which notifies subscribers only when the value changes. Nothing sets the
 * current video.
 */
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using UniRx;
using UnityEngine;

namespace TaldeVik.Environment
{
	public class MockEnvironmentProvider : IEnvironmentProvider
	{
		private ReactiveProperty<Content> 		currentContent = new ReactiveProperty<Content>();
		private ReactiveProperty<ContentVideo> 	currentContentVideo = new ReactiveProperty<ContentVideo>();

		public IReadOnlyReactiveProperty<Content> CurrentContent => currentContent;
		public IReadOnlyReactiveProperty<ContentVideo> CurrentContentVideo => currentContentVideo;

		/// <summary>
		/// These have getters only and no initializer, so both always read null.
		/// </summary>
		public Content PreviousContent { get; }
		public ContentVideo PreviousContentVideo { get; }

		public void LoadContent(Content content)
		{
			Debug.Log("[MockEnvironmentProvider] Content loaded.");
			currentContent.Value = content;
		}
	}
}
