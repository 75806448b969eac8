/*
 * The contents (games, replays, TV programming) the app knows of; implemented by ContentRepository,
 * which the repository installers also bind as IDisposable. FindSpotlight gives the home's
 * spotlight (TV programming, then the backend's games), FindCollection one page of the 360
 * collection, CollectionPageNumber how many pages that collection has.
 */
using System;
using System.Collections.Generic;

namespace TaldeVik.Data.Repositories
{
	public interface IContentRepository : IRepository<Content>, IDisposable
	{
		IObservable<IList<Content>> FindSpotlight();
		IObservable<IList<Content>> FindCollection(PaginationSpec<Content> pageSpec);
		int CollectionPageNumber(PaginationSpec<Content> pageSpec);
		void AddTVProgramming(IEnumerable<Content> content);
	}
}
