/*
 * Which content (game, replay, venue) and which of its videos the app currently shows;
 * implemented by EnvironmentProvider and MockEnvironmentProvider.
 */
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using UniRx;

namespace TaldeVik.Environment
{
	public interface IEnvironmentProvider
	{
		IReadOnlyReactiveProperty<Content> CurrentContent { get; }
		IReadOnlyReactiveProperty<ContentVideo> CurrentContentVideo { get; }
		Content PreviousContent { get; }
		ContentVideo PreviousContentVideo { get; }

		void LoadContent(Content content);
	}
}
