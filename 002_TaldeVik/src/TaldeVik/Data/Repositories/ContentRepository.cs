/*
 * Serves the contents the app shows from three in-memory lists: TV programming set from outside,
 * the main page loaded from a paginated games source, and 360 replays. FindSpotlight waits for
 * non-null application settings, then builds or reuses the paginated source. It stores the current
 * page as the main content and assigns the stadium model builder to each item. Find searches all
 * three lists in order, and FindCollection pages through the 360 list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.Repositories;
using TaldeVik.Core;
using TaldeVik.Core.Extension;
using TaldeVik.Data.Adapters;
using TaldeVik.Security;
using Newtonsoft.Json;
using UniRx;
using Zenject;
using Random = UnityEngine.Random;

namespace TaldeVik.Data.Repositories
{
    public partial class ContentRepository : IContentRepository
    {
		private readonly CompositeDisposable disposables;
		private Page<Content> currentPage;
		private PaginatedDataSource<Content> dataSource;
		private readonly List<Content> threeSixtyContent;
		private IEnumerable<Content> tvProgramming = new Content[0];
		private IEnumerable<Content> mainContent = new Content[0];
		
		[Inject]
		IFoxAuthorizationService foxAuth;
		[Inject]
		private StadiumGameModelBuilder stadiumGameModelBuilder;
		[Inject] 
		private ApplicationState applicationState;

		public ContentRepository()
		{
			disposables = new CompositeDisposable();
			threeSixtyContent = new List<Content>();
		}

		public IObservable<Content> Find(ISpecification<Content> spec)
		{
			// Programming is searched first, then the main content, then the 360 items, so the
			// first match in that order wins; when nothing matches, null is emitted.
			return Observable.ToObservable(tvProgramming.Concat(mainContent).Concat(threeSixtyContent))
				.FirstOrDefault(spec.IsSatisfiedBy());
		}

		public void Add(Content item)
		{
		}

		public void Clear()
		{
			dataSource = null;
		}

		public IObservable<IList<Content>> FindCollection(PaginationSpec<Content> pageSpec)
		{
			// For example, page 2 with 10 items per page starts at item 20, and GetRangeWithCeil
			// receives that start and the page size.
			int startIndex = pageSpec.PageIndex * pageSpec.PageCount;
			return GetThreeSixty().Select(_ => threeSixtyContent.GetRangeWithCeil(startIndex, pageSpec.PageCount));
		}

		public int CollectionPageNumber(PaginationSpec<Content> pageSpec)
		{
			// This is ceiling division: 25 items at 10 per page gives (25 + 9) / 10 = 3 pages.
			return (threeSixtyContent.Count + pageSpec.PageCount - 1) / pageSpec.PageCount;
		}
		
        public IObservable<IList<Content>> FindSpotlight()
        {
           return InitializeDataSource(6)
                .SelectMany(source => source.GetCurrentPage())
                .Select(page =>
                {
	                // Each page replaces the previous main content, so Find only sees the latest
	                // page.
	                mainContent = page.results;
	                foreach (var content in mainContent)
	                {
		                // Every main item gets the same injected builder, so callers can build its
		                // game data from the Content alone.
		                content.ModelBuilder = stadiumGameModelBuilder;
	                }
	                return mainContent;
                })
                .Select(_ =>
                {
	                var spotlightContent = new List<Content>();
	                spotlightContent.AddRange(tvProgramming);
	                spotlightContent.AddRange(mainContent);
	                return spotlightContent;
                });
        }

		/// <summary>
		/// Skips null settings, takes the first non-null one and then completes.
		/// </summary>
		private IObservable<SolveTor.ApplicationSettings> ApplicationSettings => applicationState.Settings.SkipWhile(applicationSettings => (applicationSettings == null)).First();

		
		private IObservable<PaginatedDataSource<Content>> InitializeDataSource(int pageCount)
		{
			return ApplicationSettings.Select(settings =>
			{
				// The existing source is reused only when its page size already equals twice the
				// requested count; for example, a count of 6 needs a page size of 12.
				if (dataSource != null && dataSource?.PageSize == pageCount * 2)
					return dataSource;
				
				dataSource = new PaginatedDataSource<Content>(settings.tormetroGamesURL, pageCount * 2);
				return dataSource;
			});
		}
		
	   
		private IObservable<IList<Content>> GetThreeSixty(SolveTor.ApplicationSettings settings)
		{
			return Api.GetReplays(settings.replays360URL, foxAuth).Select(Replay360ToContentAdapter.Change);
		}

		public void AddTVProgramming(IEnumerable<Content> content)
		{
			// This replaces the sequence rather than appending to it, and the sequence is
			// enumerated again on every Find.
			tvProgramming = content;
		}

		public void Dispose()
		{
			disposables.Dispose();
		}
	}
}
