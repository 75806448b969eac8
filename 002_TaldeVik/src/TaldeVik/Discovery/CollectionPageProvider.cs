/*
 * Supplies pages to the paged scroll view and loads the collection content for the active page.
 * Enable subscribes a chain from CurrentPageIndex to a PaginationSpec and then to a repository
 * request. Switch keeps only the newest request, updates NumberOfPages as results arrive and fills
 * the most recently provided page. The scroll rect reports page changes, which set
 * CurrentPageIndex and log forward or back analytics. Disable tears the chain down and resets the
 * index and page count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Demo;
using TaldeVik.Analytics;
using TaldeVik.Core;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Discovery
{
    public class CollectionPageProvider : IPageProvider
    {
        [Inject] private CollectionPage.Pool collectionPagePool;
        private const float Spacing = 1000f;

        private PaginatedDataSource<Content> gameSource;
        private CompositeDisposable disposables = new CompositeDisposable();
        private bool disableNext;
        private bool disablePrev;

        private const int elementsPerPage = 8;

        [Inject] private PagedScrollRectLL pagedScrollRect;

        [Inject] private IContentRepository contentRepository;

        [Inject] private AnalyticsManager analytics;

        /// <summary>
        /// CurrentPageIndex is zero-based. NumberOfPages is -1 after Disable, so views that wait
        /// for 0 or a positive count see neither.
        /// </summary>
        public ReactiveProperty<int> CurrentPageIndex { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> NumberOfPages { get; } = new ReactiveProperty<int>();

        private CollectionPage lastCreatedPage;

        private bool pageIsLoading = false;
        private PaginationSpec<Content> currentPageSpec;
        private IDisposable lastChainCall;

        public void Enable()
        {
            disposables = new CompositeDisposable();
            currentPageSpec = PaginationSpec<Content>.Create(0, elementsPerPage);
            
            lastChainCall?.Dispose();
            // A ReactiveProperty emits its current value when subscribed to, so page 0 is
            // requested as soon as Enable runs.
            lastChainCall = CurrentPageIndex.Select(pageNumber =>
                {
                    return PaginationSpec<Content>.Create(pageNumber, elementsPerPage);
                })
                .Select(spec =>
                {
                    // Switch drops a request that is still pending once the index changes, so fast
                    // paging cannot fill a page with stale results.
                    return contentRepository.FindCollection(spec)
                        .Do(_ =>
                        {
                            NumberOfPages.Value = contentRepository.CollectionPageNumber(spec);
                        });
                })
                .Switch()
                .Subscribe(elements =>
                {
                    // Writes into whichever page ProvidePage created last. Results depend on a
                    // page having been provided before they arrive.
                    lastCreatedPage.AddElements(elements, elementsPerPage);
                });

            
            // Removing the handler before adding it keeps repeated Enable calls from attaching it
            // twice.
            pagedScrollRect.OnActivePageChanged -= PagedScrollRectOnOnActivePageChanged;
            pagedScrollRect.OnActivePageChanged += PagedScrollRectOnOnActivePageChanged;
        }

        /// <summary>
        /// Setting the index starts a load. A higher index logs next page, a lower one logs
        /// previous page, and an equal index logs neither.
        /// </summary>
        private void PagedScrollRectOnOnActivePageChanged(RectTransform activepage, int activepageindex,
            RectTransform previouspage, int previouspageindex)
        {
            CurrentPageIndex.Value = activepageindex;

            if (activepageindex > previouspageindex)
            {
                analytics.LogEvent_NextPage(activepageindex);
            }

            if (activepageindex < previouspageindex)
            {
                analytics.LogEvent_PreviousPage(activepageindex);
            }
        }

        public void Disable()
        {
            lastChainCall?.Dispose();
            disposables?.Dispose();
            disposables?.Clear();
            gameSource?.Clear();
            CurrentPageIndex.Value = 0;
            // Setting the count to -1 stops CollectionView from showing either the empty message
            // or the content.
            NumberOfPages.Value = -1;
            pagedScrollRect.Reset();
            pagedScrollRect.OnActivePageChanged -= PagedScrollRectOnOnActivePageChanged;
        }


        public float GetSpacing()
        {
            return CollectionPageProvider.Spacing;
        }

        /// <summary>
        /// Each call spawns a fresh page with 8 empty tiles and makes it the target for the next
        /// loaded results. The index argument is not used.
        /// </summary>
        public RectTransform ProvidePage(int index)
        {
            lastCreatedPage = CreatePage(new List<Content>());
            return lastCreatedPage.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Returns the page to the pool, and the pool's despawn handler clears its tiles.
        /// </summary>
        public void RemovePage(int index, RectTransform page)
        {
            collectionPagePool.Despawn(page.GetComponent<CollectionPage>());
        }


        private IDisposable getElements(IObserver<IList<Content>> subscriber)
        {
            return gameSource.GetCurrentPage()
                .Do(page =>
                {
                    if (CurrentPageIndex.Value == gameSource.CurrentPageIndex)
                    {
                        subscriber.OnNext(page.results);
                    }
                })
                .DoOnCompleted(() =>
                {
                    if (CurrentPageIndex.Value == gameSource.CurrentPageIndex)
                    {
                        subscriber.OnCompleted();
                    }

                    if (CurrentPageIndex.Value > gameSource.CurrentPageIndex)
                    {
                        gameSource.GetNextPage()
                            .DoOnCompleted(() => { getElements(subscriber); })
                            .Subscribe()
                            .AddTo(disposables);
                    }

                    if (CurrentPageIndex.Value < gameSource.CurrentPageIndex)
                    {
                        gameSource.GetPreviousPage()
                            .DoOnCompleted(() => { getElements(subscriber); })
                            .Subscribe()
                            .AddTo(disposables);
                    }
                })
                .Subscribe()
                .AddTo(disposables);
        }

        private CollectionPage CreatePage(IList<Content> games)
        {
            var page = collectionPagePool.Spawn();
            page.AddElements(games, elementsPerPage);
            return page;
        }
    }
}
