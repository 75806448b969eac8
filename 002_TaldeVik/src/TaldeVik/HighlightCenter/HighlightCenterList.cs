/*
 * Fills the shared scroll list with either categories or the current category's clips, switching
 * when the two open signals fire and starting in category mode on enable. Each switch clears the
 * previous mode's subscriptions and fires the clear signal before subscribing again, so only one
 * mode feeds the list. Clip mode runs three pipelines: one rebuilds the list when the category
 * changes, one loads the next page as the visible range nears the end, and one scrolls to the
 * current clip. A flag shared by the first two is set when a page arrives and cleared one frame
 * after the next rebuild, which blocks repeated page requests in between.
 */
using TaldeVik.Core;
using TaldeVik.HighlightCenter.State;
using TaldeVik.UI;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.HighlightCenter
{
    public class HighlightCenterList : MonoBehaviour
    {
        [Inject]
        private UI.HighlightCenterClipListBuilder.Factory clipListBuilderFactory = default;
        [Inject]
        private UI.HighlightCenterCategoryListBuilder.Factory filterListBuilderFactory = default;
        [Inject]
        private IPaginatedDataSource<ClipsCenterData> clipDataSource = default;
        [Inject]
        private HighlightCenterState highlightCenterState = default;

        [Inject]
        private RefreshScrollListSignal refreshScrollListSignal = default;
        [Inject]
        private ClearScrollListSignal clearScrollListSignal = default;
        [Inject]
        private OpenClipListSignal openClipListSignal = default;
        [Inject]
        private OpenCategoryListSignal openCategoryListSignal = default;
        [Inject]
        private ScrollRangeUpdatedSignal scrollRangeUpdatedSignal = default;
        [Inject]
        private ScrollJumpSignal scrollJumpSignal = default;

        [SerializeField]
        private GameObject loader = default;

        private CompositeDisposable currentScrollDisposable = new CompositeDisposable();

        /// <summary>
        /// The next page is requested once the last visible index is within this many items of the
        /// end. For example, with 50 clips, a range max of 40 or more triggers a load.
        /// </summary>
        private const int LoadNextPageElementBuffer = 10;

        [Inject]
        public void Construct()
        {
            openCategoryListSignal.AsObservable.TakeUntilDestroy(this).Subscribe(_ => ApplyCategoryList());
            openClipListSignal.AsObservable.TakeUntilDestroy(this).Subscribe(_ => ApplyClipList());
            // The loader follows the state's loading flag in both modes, so it is subscribed once
            // here and not per mode.
            highlightCenterState.Loading.Subscribe(loading => loader.SetActive(loading));
        }

        private void OnEnable()
        {
            ApplyCategoryList();
        }

        private void ApplyCategoryList()
        {
            // Clear disposes the previous mode's subscriptions but leaves the container usable for
            // new ones, unlike Dispose.
            currentScrollDisposable.Clear();
            clearScrollListSignal.Fire();
            // Null or empty lists are skipped, so the cleared list stays empty until categories
            // arrive.
            highlightCenterState.CategoryList
                .Where(list => list?.Count > 0)
                .Subscribe(list => refreshScrollListSignal.Fire(filterListBuilderFactory.Create(list))).AddTo(currentScrollDisposable);
        }

        private void ApplyClipList()
        {
            currentScrollDisposable.Clear();
            clearScrollListSignal.Fire();
            // Each call creates a fresh flag. It is captured by both closures below, so the page
            // loader and the refresh handler of this mode share it.
            bool isWaitingForRefresh = false;

            highlightCenterState.CurrentCategory
                .Where(category => category != null)
                .Do(category => { clearScrollListSignal.Fire(); }) // We need to clear the list of clips before fetching current categories' clips to avoid flickering.
                .SelectMany(category => highlightCenterState.GetClipList(category.id))
                .Subscribe(clipList =>
                {
                    refreshScrollListSignal.Fire(clipListBuilderFactory.Create(clipList));
                    // The flag is reset on the next Update frame, which gives the rebuilt list a
                    // frame to report its range before pagination can fire again.
                    Observable.NextFrame(FrameCountType.Update).Subscribe(_ => isWaitingForRefresh = false);
                }).AddTo(currentScrollDisposable);
            
            scrollRangeUpdatedSignal.AsObservable.Where(range => highlightCenterState.GetCurrentClipList().Value.Count > 0) // make sure we aren't in a state with empty list 
                .Where(range => range.max >= highlightCenterState.GetCurrentClipList().Value.Count - LoadNextPageElementBuffer) // start loading when only a few elements remain
                .Where(range => !isWaitingForRefresh) // Prevent loading duplicate pages while scrolling before the list refreshes
                .SelectMany(_ => { highlightCenterState.SetLoading(true); return clipDataSource.LoadNextPage(); }) // Fetch next page
                .Subscribe(page => { highlightCenterState.SetLoading(false); isWaitingForRefresh = true; if (page != null) highlightCenterState.AddClips(highlightCenterState.CurrentCategory.Value.id, page.results); }).AddTo(currentScrollDisposable);
            
            // FindIndex returns -1 for a clip not in the list, and -1 is also dropped. With a
            // visible range of 10 to 20, index 15 is passed to the jump signal and index 25
            // becomes -1 and is filtered out. Nothing is emitted until the range signal has fired
            // at least once.
            highlightCenterState.CurrentClip.Where(clip => clip != null) // Only process non-null values
                .Select(clip => highlightCenterState.GetCurrentClipList().Value.FindIndex(item => clip == item)) // convert the clip object to an index location
                .WithLatestFrom(scrollRangeUpdatedSignal.AsObservable, (index, range) => index > range.max || index < range.min ? -1 : index) // Check if the index is within the current range.
                .Where(index => index > -1) // Only process index if it is in the current range.
                .Subscribe(scrollJumpSignal.Fire).AddTo(currentScrollDisposable); // Scroll to the index
        }
        
        /// <summary>
        /// Releases whichever mode's subscriptions are active when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            currentScrollDisposable.Clear();
            currentScrollDisposable.Dispose();
        }
        
        public class Factory : Factory<HighlightCenterList>{}
    }
}
