/*
 * Recycles pooled elements in a ScrollRect so that only elements overlapping a culling area stay
 * as children. A refresh signal supplies the builder, spawns an initial screenful when the content
 * is empty and subscribes Recycle to scroll changes. A clear signal despawns the children and
 * resets the scroll. Recycle removes off-screen children at either end, spawns new ones into free
 * space, and adjusts the scroll when the front changes. The spawned index range is kept in
 * currentRange and published whenever it changes.
 */
using System;
using TaldeVik.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.UI
{
    public class ScrollRecycler : MonoBehaviour, IDisposable
    {
        [SerializeField] private RectTransform cullingRectTransform;
        [SerializeField] private ScrollRect scrollRect;
        [Inject] private ScrollRangeUpdatedSignal scrollRangeUpdatedSignal;

        private IScrollPolicy policy;
        private IScrollListBuilder builder;

        /// <summary>
        /// Holds only the scroll-change subscription and is cleared on each refresh or clear, so at
        /// most one Recycle subscription is active; disposable holds the signal subscriptions for
        /// the object's lifetime.
        /// </summary>
        private CompositeDisposable scrollDisposable = new CompositeDisposable();
        private CompositeDisposable disposable = new CompositeDisposable();
        /// <summary>
        /// Inclusive data indices of the first and last spawned children, which stay ordered by
        /// index.
        /// </summary>
        private ElementRange currentRange;

        [Inject]
        void Construct(RefreshScrollListSignal refreshScrollListSignal, ClearScrollListSignal clearScrollListSignal, ScrollPolicyFactory scrollPolicyFactory)
        {
            policy = scrollPolicyFactory.Create(scrollRect);

            clearScrollListSignal.AsObservable.Subscribe((_)=>
                {
                    Clear();
                }).AddTo(disposable);

            refreshScrollListSignal.AsObservable
                .Subscribe((builder) =>
                {
                    scrollDisposable.Clear();
                    this.builder = builder;
                    if (builder.ElementCount > 0)
                    {
                        // Existing children are kept across refreshes; initial elements are
                        // spawned only into empty content.
                        if (scrollRect.content.childCount == 0)
                        {
                            SpawnInitialElements();
                        }

                        scrollRect.onValueChanged.AsObservable()
                            .Where(_ => enabled)
                            .Subscribe(_ => Recycle())
                            .AddTo(scrollDisposable);
                    }
                }).AddTo(disposable);
        }

        private void SpawnInitialElements()
        {
            var initial = builder.Pool.Spawn();
            initial.RectTransform.SetParent(scrollRect.content);
            initial.RectTransform.Reset();

            builder.ApplyModel(0, initial);

            var initialBounds = initial.RectTransform.GetWorldRect();
            var cullingBounds = cullingRectTransform.GetWorldRect();
            // Number of elements that fit in the culling area, judged by the first element's size;
            // for example, a culling area 800 tall with elements 120 tall gives floor(6.67) = 6.
            var max = Mathf.FloorToInt(policy.GetSize(cullingBounds) / policy.GetSize(initialBounds));
            // Capped by the data count, so 3 elements give a range of 0..2 even if 6 would fit.
            var total = Mathf.Min(max, builder.ElementCount);
            for (int i = 1; i < total; ++i)
            {
                var element = builder.Pool.Spawn();
                element.RectTransform.SetParent(scrollRect.content);
                element.RectTransform.Reset();
                builder.ApplyModel(i, element);
            }

            currentRange = new ElementRange()
            {
                min = 0,
                max = total - 1
            };

            scrollRangeUpdatedSignal.Fire(currentRange);
        }

        private void Clear()
        {
            var totalChildren = scrollRect.content.childCount;
            for (int i = 0; i < totalChildren; ++i)
            {
                builder.Pool.Despawn(scrollRect.content.GetChild(0).GetComponent<IScrollElement>());
            }

            scrollDisposable.Clear();
            policy.ResetScroll();
        }

        private void Recycle()
        {
            var rangeChanged = false;
            var cullingBounds = cullingRectTransform.GetWorldRect();
            var contentBounds = scrollRect.content.GetWorldRect();

            var firstChild = scrollRect.content.GetChild(0) as RectTransform;
            // Measured before any despawn, so the same value can offset either removing or adding
            // a front element.
            var firstHeight = policy.GetSize(firstChild.GetWorldRect());

            var lastChild = scrollRect.content.GetChild(scrollRect.content.childCount - 1) as RectTransform;
            var lastBounds = lastChild.GetWorldRect();

            if (!cullingBounds.Overlaps(lastBounds))
            {
                builder.Pool.Despawn(lastChild.GetComponent<IScrollElement>());
                currentRange.max--;
                rangeChanged = true;
            }

            RectTransform currentFirstChild = scrollRect.content.GetChild(0) as RectTransform;
            Rect firstBounds = currentFirstChild.GetWorldRect();
            if (!cullingBounds.Overlaps(firstBounds))
            {
                // Removing the front element shifts the remaining content, so scrolling back by
                // its size keeps the visible elements in place.
                policy.AddScroll(-firstHeight);

                builder.Pool.Despawn(currentFirstChild.GetComponent<IScrollElement>());
                currentRange.min++;
                rangeChanged = true;
            }

            var shouldSpawnNext = currentRange.max < builder.ElementCount - 1;
            // Each call adds at most one element at each end.
            if (policy.IsBufferSpaceLast(cullingBounds, contentBounds))
            {
                if (shouldSpawnNext)
                {
                    var last = builder.Pool.Spawn();
                    last.RectTransform.SetParent(scrollRect.content);
                    last.RectTransform.Reset();

                    currentRange.max++;
                    builder.ApplyModel(currentRange.max, last);

                    rangeChanged = true;
                }
            }

            var shouldSpawnPrev = currentRange.min > 0;
            if (policy.IsBufferSpaceFirst(cullingBounds, contentBounds))
            {
                if (shouldSpawnPrev)
                {
                    var first = builder.Pool.Spawn();
                    first.RectTransform.SetParent(scrollRect.content);
                    // Moving the new element to the front keeps child order matching data order
                    // before the model at min-1 is applied.
                    first.RectTransform.SetAsFirstSibling();
                    first.RectTransform.Reset();

                    // Adding at the front pushes the content along, and scrolling by firstHeight
                    // offsets that push, which keeps the view steady when elements share one size.
                    policy.AddScroll(firstHeight);

                    currentRange.min--;
                    builder.ApplyModel(currentRange.min, first);

                    rangeChanged = true;
                }
            }

            if (rangeChanged)
                scrollRangeUpdatedSignal.Fire(currentRange);
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            disposable.Dispose();
            scrollDisposable.Dispose();
        }
    }
}
