/*
 * In-memory store of ContentVideo keyed by VideoId, queried through specifications as an
 * observable sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace TaldeVik.Data.Repositories
{
    public class VideoContentRepository : IVideoContentRepository, IRepository<ContentVideo>
    {
        private readonly Dictionary<string, ContentVideo> videos;

        public VideoContentRepository()
        {
            videos = new Dictionary<string, ContentVideo>();
        }

        public IObservable<ContentVideo> Find(ISpecification<ContentVideo> spec)
        {
            // spec.IsSatisfiedBy() is called immediately, so a PaginationSpec makes Find throw
            // NotSupportedException; the stored values are enumerated only on subscription.
            return Observable.Return(videos?.Values).SelectMany(x => x.ToObservable()).Where(spec.IsSatisfiedBy());
        }

        public void Add(ContentVideo item)
        {
            // The first item per VideoId wins and later duplicates are dropped without notice; a
            // null VideoId throws ArgumentNullException.
            if (!videos.ContainsKey(item.VideoId))
            {
                videos.Add(item.VideoId, item);
            }
        }

        public void Clear()
        {
            videos?.Clear();
        }
    }
}
