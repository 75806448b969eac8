/*
 * Builds and runs a highlight video browser from a category URL and a video URL, with all shared
 * data held in HighlightCenterState's reactive properties. Categories are fetched on every enable,
 * and picking a category loads that category's clip pages into the state. The first non-empty clip
 * list creates the child views. After that, each video that finishes queues the next clip after a
 * configurable wait. Loading flags and error messages are also written to the state for the views
 * to show.
 */
using SRF;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using TaldeVik.Core;
using TaldeVik.HighlightCenter.State;
using LorraRex;

namespace TaldeVik.HighlightCenter {
    /// <summary>
    /// Carries the clip that will play next and the wait in seconds before it starts; it is fired
    /// when that wait begins.
    /// </summary>
    public class ShowNextQueuedVideoSignal : Signal<ShowNextQueuedVideoSignal, Clip, float> { }
    public class OpenClipListSignal : Signal<OpenClipListSignal> { }
    public class OpenCategoryListSignal : Signal<OpenCategoryListSignal> { }

    public class HighlightCenter : MonoBehaviour {

        [Serializable]
        public class Settings {
            /// <summary>
            /// Seconds between a video finishing and the next clip becoming current; also sent with
            /// ShowNextQueuedVideoSignal.
            /// </summary>
            public float queueWaitTime;
        }

        public static class ErrorMessages {
            public const string errorMessageNone = "None";
            public const string errorMessageCategory = "Come back later for exciting content!";
            public const string errorMessageClips = "Selected category does not have any videos yet";
            public const string errorMessage360Videos = "Please select a 360 video from the list";
        }

        public class Factory : Zenject.Factory<string, string, Transform, HighlightCenter> { }

        [Inject] HighlightCenterList.Factory highlightCenterClipListFactory;
        [Inject] HighlightCenterField.Factory HighlightCenterFieldFactory;
        [Inject] HighlightCenterMediaPlayer.Factory highlightCenterMediaPlayerFactory;
        [Inject] HighlightCenterHamburger.Factory highlightCenterHamburgerFactory;

        [Inject] HighlightCenterState highlightCenterState;
        [Inject] ShowNextQueuedVideoSignal showNextQueuedVideoSignal;
        [Inject] MediaFinishedSignal mediaFinishedSignal;
        [Inject] Settings highlightCenterSettings;
        [Inject] IPaginatedDataSource<ClipsCenterData> clipDataSource;
                                                       
        /// <summary>
        /// The category is appended with '&amp;', so url must already contain a query string:
        /// 'base?page=1' and 'abc' give 'base?page=1&amp;category=abc'.
        /// </summary>
        private string BuildURL(string url, string category)
            => url + "&category=" + category;

        [Inject]
        void Construct(string categoryURL, string videoURL, Transform root)
        {
            // Percent-encodes the colon after client-id in both URLs before any request uses them.
            categoryURL = categoryURL.Replace("client-id:", "client-id%3A");
            videoURL = videoURL.Replace("client-id:", "client-id%3A");

            // When a non-empty category list arrives, the current category is kept if an entry
            // with the same id is still present; otherwise the first entry is used. For example,
            // with current id 'b', list [a, b] keeps 'b' and list [a, c] selects 'a'.
            highlightCenterState.CategoryList
                .Where(list => list?.Count > 0)
                .TakeUntilDestroy(this)
                .Subscribe(list => {
                    var defaultCategory = list.FirstOrDefault();
                    if(highlightCenterState.CurrentCategory.Value != null){
                        defaultCategory = list.FirstOrDefault(item => item.id == highlightCenterState.CurrentCategory.Value.id) ?? defaultCategory;
                    }
                    Debug.Log("[HighLightCenter] Set Default Category to: " + defaultCategory.id);
                    highlightCenterState.SetCategory(defaultCategory);
                });

            var categoryAvailable = highlightCenterState.CurrentCategory
                .Where(category => category != null)
                .TakeUntilDestroy(this);

            var clipChanged = categoryAvailable
                .SelectMany(category => highlightCenterState.GetClipList(category.id));

            // Set on each category change. The first result after the change replaces the stored
            // clips and starts playback, and any later result for that category is appended.
            var firstCategoryLoad = false;

            // Switch keeps only the newest category's request, so a slow response for an earlier
            // category is dropped once another is picked.
            var categoryDataSource = categoryAvailable
                .Select(category => {
                    firstCategoryLoad = true;
                    highlightCenterState.SetLoading(true);
                    var videoRequestUrl = BuildURL(videoURL, category.id);
                    Debug.Log($"[HighLightCenter] Fetching : {categoryURL}");
                    // A failed page load clears the loading flag and completes empty. The outer
                    // category stream stays alive, so later categories still load.
                    return clipDataSource.LoadPage(videoRequestUrl)
                        .Catch((Exception ex) =>
                        {
                            highlightCenterState.SetLoading(false);
                            return Observable.Empty<ClipsCenterData>();
                        })
                        .Select(clipData => new { category, clipData });
                })
                .Switch();

            categoryDataSource
                .DoOnError(exception =>
                {
                    highlightCenterState.SetLoading(false);
                })
                .Subscribe(data =>
                {
                    highlightCenterState.SetLoading(false);
                    if (firstCategoryLoad)
                    {
                        PlayFirstClip(data.clipData.results);
                        highlightCenterState.SetClips(data.category.id, data.clipData.results);
                        firstCategoryLoad = false;
                    }
                    else
                    {
                        highlightCenterState.AddClips(data.category.id, data.clipData.results);
                    }
                });

            // First() limits this to the first non-empty clip list: the field, media player,
            // hamburger and list views are created once under this object, and then the first 2D
            // clip plays.
            clipChanged.Where(list => list?.Count > 0)
                .First()
                .Subscribe(clipList => {
                        HighlightCenterFieldFactory.Create().transform.SetParentMaintainLocals(transform);
                        highlightCenterMediaPlayerFactory.Create().transform.SetParentMaintainLocals(transform);
                        highlightCenterHamburgerFactory.Create().transform.SetParentMaintainLocals(transform);
                        highlightCenterClipListFactory.Create().transform.SetParentMaintainLocals(transform);
                    PlayFirstClip(clipList);
                });

            var playNextVideo = mediaFinishedSignal.AsObservable;
            var waitTime = highlightCenterSettings.queueWaitTime;
            // Any change of clip, angle or category during the wait cancels the pending switch;
            // Skip(1) ignores the value each property reports on subscription. Disabling also ends
            // the chain, and RepeatUntilDestroy resubscribes so the next finished video is handled
            // again.
            playNextVideo
                .Where(_ => gameObject.activeSelf)
                .Select(_ => {
                    var clipList = highlightCenterState.GetCurrentClipList().Value;
                    var currentClip = highlightCenterState.CurrentClip.Value;
                    // With [A, B, C] and C current, index 2 gives GetRange(3, 0), which is empty,
                    // so playback wraps to A. With A current, B follows. An unknown clip gives
                    // index -1 and GetRange(0, 3), which yields A. A one-clip list repeats that
                    // clip.
                    var index = clipList.FindIndex(element => element == currentClip);
                    var nextClip = clipList.FirstOrDefault();
                    if (index < clipList.Count && clipList.Count > 1)
                        nextClip = clipList.GetRange(index + 1, clipList.Count - 1 - index).FirstOrDefault() ?? nextClip;
                    return nextClip;
                })
                .Where(clip => clip != null)
                .Do(nextClip =>
                {
                    showNextQueuedVideoSignal.Fire(nextClip, waitTime);
                })
                .Delay(TimeSpan.FromSeconds(waitTime), Scheduler.MainThreadIgnoreTimeScale)
                .TakeUntilDisable(this)
                .TakeUntil(highlightCenterState.CurrentClip.Skip(1))
                .TakeUntil(highlightCenterState.CurrentAngle.Skip(1))
                .TakeUntil(highlightCenterState.CurrentCategory.Skip(1))
                .TakeUntilDestroy(this)
                .RepeatUntilDestroy(this)
                .Subscribe(nextClip =>
                {
                    highlightCenterState.SetCurrentClip(nextClip);
                    highlightCenterState.SetCurrentAngle(nextClip.angles.FirstOrDefault());
                });

            // On every enable the category list is requested with localization headers and a 5
            // second timeout. A WWWErrorException is logged and retried up to 100 times, 3 seconds
            // apart.
            var categoryRequest = this.OnEnableAsObservable()
                .Do(_ => highlightCenterState.SetLoading(true))
                .SelectMany(_ =>
                {
                    return ObservableWWW.Get(categoryURL, LocUtils.GetLocalizationHeaders()).Timeout(TimeSpan.FromSeconds(5))
                    .OnErrorRetry((WWWErrorException ex) =>
                    {
                        Debug.LogError(ex.RawErrorMessage);
                    }, 100, TimeSpan.FromSeconds(3));
                }).ObserveOn(Scheduler.ThreadPool);

            // The JSON is parsed on the thread pool, and the result is moved back to the main
            // thread before the state is touched.
            categoryRequest
                .Select(JsonConvert.DeserializeObject<List<Category>>)
                .ObserveOnMainThread()
                .TakeUntilDestroy(this)
                .DoOnError(ex =>
                {
                    highlightCenterState.SetLoading(false);
                })
                .Subscribe(data =>
                {
                    highlightCenterState.SetLoading(false);
                    highlightCenterState.AddCategories(data);
                });

            Debug.Log(string.Format(
                "[HighlightCenter] Creating a highlight center with url: {0} and Category url: {1}",
                videoURL,
                categoryURL));

            // A null list is ignored; only an empty list sets the connection error.
            highlightCenterState.CategoryList
                .TakeUntilDestroy(this)
                .Subscribe(list => {
                    if (list != null && list.Count == 0)
                    {
                        highlightCenterState.SetErrorMessage(LocManager.LocalizeString("LL_ERROR_HC_SERVER_CONNECTION"));
                    }
                });

            // The error is set only after the clip list has stayed unchanged for 2 seconds, so a
            // list that is briefly empty during loading does not raise it.
            clipChanged.Throttle(TimeSpan.FromSeconds(2))
                .TakeUntilDestroy(this)
                .Subscribe(list => 
                {
                    if (list.Count == 0)
                    {
                        highlightCenterState.SetErrorMessage(LocManager.LocalizeString("LL_ERROR_HC_NO_MATCHING_VIDEO"));
                    }
                });

            transform.SetParentMaintainLocals(root);
        }

        void OnDisable()
        {
            // Clearing clip and angle on disable leaves no clip marked as playing for the views
            // that observe the state.
            highlightCenterState.SetCurrentClip(null);
            highlightCenterState.SetCurrentAngle(null);
        }

        void PlayFirstClip(List<Clip> clipList) {
            // The state is cleared first, so it stays empty when no clip has a 2D angle.
            highlightCenterState.SetCurrentClip(null);
            highlightCenterState.SetCurrentAngle(null);
            // Picks the first clip that has an angle with projection '2D' and starts it on that
            // angle; clips without one are skipped.
            var firstClip = clipList.FirstOrDefault(clip => clip.angles
                .FirstOrDefault(angle => angle.projection == "2D") != null);
            if (firstClip != null)
            {
                highlightCenterState.SetCurrentClip(firstClip);
                highlightCenterState.SetCurrentAngle(firstClip.angles.FirstOrDefault(angle => angle.projection == "2D"));
                highlightCenterState.SetErrorMessage(ErrorMessages.errorMessageNone);
            }
            else
            {
                highlightCenterState.SetErrorMessage(LocManager.LocalizeString("91SWH1IABH"));
            }
        }
    }
}
