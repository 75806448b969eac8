/*
 * Keeps a SnappingScroll's elements in step with a list builder, reacting to the refresh and clear
 * signals subscribed in the constructor. A refresh reuses existing elements by index, returns
 * extras to the builder's pool, spawns missing ones and has the builder apply its model to each
 * element. A clear releases all elements to the pool and forgets the builder, so the next refresh
 * counts as a first setup and resets the scroll position. Dispose ends both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace TaldeVik.UI
{
    public class ScrollDataInterface: System.IDisposable
    {
        private SnappingScroll snappingScroll;
        private IScrollListBuilder currentBuilder;

        private List<IScrollElement> scrollObjects = new List<IScrollElement>();
        
        private CompositeDisposable disposable = new CompositeDisposable();

        public ScrollDataInterface(SnappingScroll scroll, RefreshScrollListSignal refreshListSignal, ClearScrollListSignal clearScrollListSignal)
        {
            snappingScroll = scroll;

            refreshListSignal.AsObservable.Subscribe(UpdateData).AddTo(disposable);
            clearScrollListSignal.AsObservable.Subscribe(_ =>
            {
                ClearScrollList();
            }).AddTo(disposable);
        }

        private void ClearScrollList()
        {
            // The despawn lambda reads currentBuilder for each released element, so clearing while
            // elements are present relies on an earlier refresh.
            snappingScroll.ReleaseAllElements().ToList().ForEach(element=> currentBuilder.Pool.Despawn(element));
            scrollObjects.Clear();
            currentBuilder = null;
        }

        private void UpdateData(IScrollListBuilder listBuilder)
        {
            // True after construction or a clear; only then is the scroll position reset at the
            // end.
            bool isFirstTimeSetup = currentBuilder == null;

            currentBuilder = listBuilder;
            int count = listBuilder.ElementCount;
            
            int currentCount = scrollObjects.Count;
            
            if (count < currentCount)
            {
                // When shrinking, elements past the new count go back to the pool: with 5 held and
                // 3 wanted, indices 3 and 4 are removed.
                snappingScroll.ResetCountTo(count).ToList().ForEach(element => listBuilder.Pool.Despawn(element));
                snappingScroll.ResetCountTo(count);
                scrollObjects.RemoveRange(count, currentCount-count);
            }
            
            var newElements = new List<IScrollElement>();
            for (int i = 0; i < count; i++)
            {
                IScrollElement item = null;

                // Indices past the old count get newly spawned elements; earlier indices reuse
                // existing ones and only receive the new model.
                if(currentCount <= i)
                {
                    item = listBuilder.Pool.Spawn();
                    newElements.Add(item);
                }
                else
                {
                    item = scrollObjects[i];
                }

                listBuilder.ApplyModel(i,item);
            }

            if (newElements.Count > 0)
            {
                // New elements go after the reused ones, so each element's list index stays equal
                // to its model index.
                snappingScroll.AddElements(newElements.ToList());
                scrollObjects.AddRange(newElements);
            }

            if (isFirstTimeSetup)
            {
                snappingScroll.ResetScrollPosition();
            }
        }


        public void Dispose()
        {
            disposable.Dispose();
        }
    }
} 
