/*
 * The 360 collection of ContentRepository: the replays at the settings' replays360URL, kept as
 * contents so that FindCollection can page through them and Find can find them by id.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace TaldeVik.Data.Repositories
{
	public partial class ContentRepository
	{
		private IObservable<IList<Content>> GetThreeSixty()
		{
			return ApplicationSettings
				.SelectMany(settings => GetThreeSixty(settings))
				.Do(contents =>
				{
					threeSixtyContent.Clear();
					threeSixtyContent.AddRange(contents);
				});
		}
	}
}
