/*
 * Pages through a JSON endpoint that returns Page objects carrying next and previous links plus a
 * total count. GetCurrentPage must run first: it fetches the base URL and stores the page in
 * `current`. GetNextPage and GetPreviousPage then follow the links stored in `current`. Downloads
 * are cached per URL as shared replaying streams. Neighbouring pages are preloaded through
 * subscriptions that stay alive until Clear.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Core.Extension;
using TaldeVik.Data;
using UniRx;
using UnityEngine;

#pragma warning disable CS1591

namespace TaldeVik.Core
{
	public class PaginatedDataSource<T>
	{
		public readonly string BaseUrl;
		public readonly int PageSize;

		private Page<T> current;
		private IDisposable preloadDisposable;

		/// <summary>
		/// One shared stream per URL, so repeated requests for a page reuse its download instead of
		/// issuing a new one.
		/// </summary>
		private readonly Dictionary<string, IObservable<Page<T>>> pageLoadingStreams = new Dictionary<string, IObservable<Page<T>>>();

		public PaginatedDataSource(string url, int pageSize)
		{
			var uri = new Uri(url);
			// The page_size query parameter is added once here. Later pages are fetched from the
			// server's next and previous links, not rebuilt from BaseUrl.
			uri = UriExtensions.AddParameter(uri, "page_size", pageSize.ToString());
			BaseUrl = uri.AbsoluteUri;
			PageSize = pageSize;
		}

		public int CurrentPageIndex { get; private set; }

		public int TotalItemCount { get; private set; }

		/// <summary>
		/// Rounds up, so a partial last page counts. For example, 45 items with PageSize 20 gives
		/// 2.25, which becomes 3 pages.
		/// </summary>
		public int TotalPageCount => Mathf.CeilToInt((float) TotalItemCount / PageSize);

		private IObservable<Page<T>> Download(string url)
		{
			if (pageLoadingStreams.ContainsKey(url))
			{
				return pageLoadingStreams[url];
			}

			// JSON parsing happens on the thread pool and results return to the main thread.
			// Replay(1).RefCount shares one request among concurrent subscribers and hands the
			// latest page to late subscribers.
			var stream = ObservableWWW.Get(url)
				.ObserveOn(Scheduler.ThreadPool)
				.Select(json => Page<T>.FromJson(json))
				.Do(page => TotalItemCount = page.count)
				.ObserveOnMainThread()
				.Replay(1)
				.RefCount();

			pageLoadingStreams.Add(url, stream);
			return stream;
		}

		private void PreloadPage(string url)
		{
			// Subscribing with no handler starts the download ahead of time so the cached stream
			// holds the page when it is navigated to.
			var subscription = Download(url).Subscribe();
			preloadDisposable = preloadDisposable == null
				? subscription
				: StableCompositeDisposable.Create(preloadDisposable, subscription);
		}

		public IObservable<Page<T>> GetCurrentPage()
		{
			if (current != null)
			{
				// Once a page has been stored, this returns it without touching the network. Only
				// Clear resets it.
				return Observable.Return(current);
			}

			return Download(BaseUrl)
				.Do(page =>
				{
					current = page;
					CurrentPageIndex = 0;
					// Both neighbours are preloaded because the starting page may sit in the
					// middle of the sequence.
					if (!string.IsNullOrEmpty(current.next))
					{
						PreloadPage(current.next);
					}

					if (!string.IsNullOrEmpty(current.previous))
					{
						PreloadPage(current.previous);
					}
				});
		}

		public IObservable<Page<T>> GetNextPage()
		{
			// Requires `current` to have been set by an earlier GetCurrentPage emission, because
			// it reads `current.next` directly.
			if (!string.IsNullOrEmpty(current.next))
			{
				return Download(current.next)
					.Do(page =>
					{
						current = page;
						CurrentPageIndex += 1;
						if (!string.IsNullOrEmpty(current.next))
						{
							PreloadPage(current.next);
						}
					});
			}

			// On the last page this completes without emitting, and the index stays unchanged.
			return Observable.Empty<Page<T>>();
		}

		public IObservable<Page<T>> GetPreviousPage()
		{
			if (!string.IsNullOrEmpty(current.previous))
			{
				return Download(current.previous)
					.Do(page =>
					{
						current = page;
						CurrentPageIndex -= 1;
						if (!string.IsNullOrEmpty(current.previous))
						{
							PreloadPage(current.previous);
						}
					});
			}

			return Observable.Empty<Page<T>>();
		}

		public void Clear()
		{
			// Disposes every preload subscription and drops the URL cache, so the next
			// GetCurrentPage downloads again from BaseUrl.
			preloadDisposable?.Dispose();
			pageLoadingStreams.Clear();
			current = null;
			CurrentPageIndex = 0;
			TotalItemCount = 0;
		}
	}

	public class NoPageException : Exception
	{
	}
}

#pragma warning restore CS1591
