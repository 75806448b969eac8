/*
 * Loads a set of video moments for the current game content and turns them into a playable list
 * shown by child views. When the environment's current content changes, MomentsTab looks up its
 * game data, picks the moments set whose type matches its own, downloads that set's JSON and
 * rebuilds a linked-list playlist. Each ActionMoment in that playlist carries a closure that plays
 * its own moment. Live sets are downloaded again on a repeating timer. Playing a moment pushes the
 * moment's POV video data into the environment's content videos and asks the environment provider
 * to load the chosen POV, while VideoManager.Instance tracks the playing node and the autoplay
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.ProtocolBuffers;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Events;
using TaldeVik.Utils;
using TaldeVik.Social.Matchmaking;
using TaldeVik.Data.Repositories;
using UnityEngine.Networking;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine.UI;
using LorraRex;
using SolveTor;
using TaldeVik.Analytics;
using UnityEngine.UI.Extensions;
using Zenject;
using ModestTree;
using TaldeVik.Environment;
using TaldeVik.Extensions;

namespace TaldeVik.Moments {
    
    /// <summary>
    /// Shape of the downloaded moments JSON, filled by JsonUtility; is_live turns on the periodic
    /// refresh and allowPlayAll shows the autoplay control.
    /// </summary>
    [Serializable]
    public class MomentsSet
    {
        public Moment[] moments;
        public bool is_live;
        public bool add_notification;
        public bool autoplay;
        public bool allowPlayAll;
        public MomentsType type;
        public string url;
        public string moment_set_image;
    }
    
    [Serializable]
    public class Moment 
    {
        public int id;
        public string title;
        public string description;
        public string game_time;
        public string thumbnail;
        public string logo;
        public bool is_important;
        public bool is_fake;
        public long seek_time;
        public long end_time;
        
        /// <summary>
        /// Identifier of the POV to play; it is matched against the ID of each entry in povs, and a
        /// moment whose pov matches none of them only logs an error instead of playing.
        /// </summary>
        public string pov;
        public GamePOV[] povs;
        public string game_povs_url;
        public ExtraData[] attributes;
    }

    /// <summary>
    /// Item handed to the list views: the moment plus the action that plays it, which
    /// DeserializeAndSendToView binds to the moment's own playlist node.
    /// </summary>
    [Serializable]
    public class ActionMoment : ListView.ListViewItemData {
        public Moment moment;
        public Action playMoment;
        public MomentsType type;
    }

    [Serializable]
    public class ActionMomentList : ListView.ListViewItemData {
        public ActionMoment[] actionMoments;
    }

    [Serializable]
    public class ExtraData
    {
        public string name;
        public string value;
    }

    public class MomentsTab: TabBase {

        public static event Action<MomentsType, MomentsTab> MomentTabCreated;

        /// <summary>
        /// Rebuilt on every successful parse; a linked list so each play action can hold its own
        /// node, which is what VideoManager.playingMoment stores.
        /// </summary>
        private LinkedList<ActionMoment> playlist;
        public int MomentsCount => playlist.Count;
        [Tooltip("The associated view that match data will be sent to")]
        private TaldeVik.Customization.IReceiver<ActionMoment[], bool>[] _views;
        [SerializeField] private GameObject _viewRoot;
        [SerializeField] private GameObject _disabledStateRoot;
        [SerializeField] private Button autoPlayButton;
        [SerializeField] private GameObject autoPlayRoot;
        [SerializeField] private TaldeVik.Core.URLImage  momentTabEmptyBackgroundImage;

        [SerializeField]
        private MomentsType _type;

        [Inject] private TaldeVik.Environment.EnvironementErrorCatcher errorCatcher;

        [Inject]
        private EnvironmentProvider environmentProvider;

        [Inject]
        private IMatchmakingClient matchmakingClient;
        [Inject]
        private IGameDataRepository gameDataRepository;

        [Inject]
        private TaldeVik.Screen.DynamicScreen screen;

        /// <summary>
        /// Seconds between downloads of a live set, measured against Time.time by
        /// StartRefreshTimer.
        /// </summary>
        private float _refreshRate = 30f;
        private string dataAddress = "game";
        /// <summary>
        /// Built in SetupMoments from the set's url plus a media capability query string, and read
        /// by every download.
        /// </summary>
        private string momentsJsonURL = string.Empty;
        private Game gameDatabase;
        private MomentsSet _momentsSetData = new MomentsSet();
        private List<Environment.IEnvironment> povs;

        private bool _add_notification;
        private bool autoplay;
        /// <summary>
        /// Keeps a live set from starting a second refresh loop when SetupMoments runs again for
        /// new content.
        /// </summary>
        private bool _refreshTimerStarted;

        private const string ANALYTICS_VOD_CATEGORY = "Moments";

        /// <summary>
        /// Key in the Photon room's custom properties holding the last selected moment as JSON,
        /// read by PlayRoomCurrentSelectedMoment.
        /// </summary>
        public const string LastSelectedMomentKey = "LSM";

        /// <summary>
        /// True until the first live highlight has been autoplayed; while it stays true the
        /// tutorial notification in PlayMoment is not shown.
        /// </summary>
        bool _autoPlayFirstHighlight = true;
        bool hasShownTutorial;
        const string HAS_SHOWN_NOTIFICATION = "MomentsTabHasShownNotifcation";
        
        [Inject] private TaldeVik.Analytics.AnalyticsManager analytics;

        protected virtual void Awake()
        {
            // PlayerPrefs.GetInt returns 0 when the key is absent, so the tutorial counts as
            // unseen until PlayMoment stores 1.
            hasShownTutorial = PlayerPrefs.GetInt(HAS_SHOWN_NOTIFICATION) == 1;
            // Without the includeInactive argument only receivers on active children are found,
            // and receivers added later are never fed.
            _views = GetComponentsInChildren<TaldeVik.Customization.IReceiver<ActionMoment[], bool>>();
        }

        private void Start()
        {
            // Each non-null content triggers a game data lookup by content id, so SetupMoments
            // runs again whenever the content changes; the subscription ends when this object is
            // destroyed.
            environmentProvider.CurrentContent
                .Where(content => content != null)
                .TakeUntilDestroy(this)
                .Debug("Get GameData")
                .SelectMany(content => gameDataRepository.Find(new GameDataIdSpec(content.id)))
                .Debug("Get GameData")
                .Where(gameData => gameData != null)
                .Subscribe(SetupMoments);

            // Announces the tab and its type to any listener once the content subscription is in
            // place.
            if (MomentTabCreated != null)
                MomentTabCreated(_type, this);
        }
        
        void OnEnable()
        {
            // Error catching on the environment is suspended while this tab is enabled and
            // restored in OnDisable.
            errorCatcher.SkipErrorCatch = true;
        }

        private void SetupMoments(BaseGameData gameData)
        {
            // Only the first set whose type equals this tab's type is used; any later set with the
            // same type is ignored.
            var momentData = gameData.moments_sets.FirstOrDefault(set => set.type == _type);
            if (momentData != null)
            {
                SetViewActive(true);

                // The query string is appended before the url is checked, but the download below
                // only starts when the set's url is non-empty; the view stays active either way.
                momentsJsonURL = $"{momentData.url}?{MediaCapabilityUtils.GetMediaCapabilityQueryString()}";
                if (!string.IsNullOrEmpty(momentData.url))
                {
                    StartPersistentCoroutine(DownloadAndParseData());
                    // Only live sets refresh, and at most one timer is started for the life of the
                    // tab.
                    if (momentData.is_live && !_refreshTimerStarted)
                    {
                        _refreshTimerStarted = true;
                        StartPersistentCoroutine(StartRefreshTimer(_refreshRate));
                    }
                }
            }
            else
            {
                // With no matching set the disabled-state root is shown instead of the view root.
                UnityEngine.Debug.LogError($"You have to configure a MomentsSet on the backend for this table menu of _type: {_type.ToString()}");
                SetViewActive(false);
            }
        }

        private IEnumerator DownloadAndParseData()
        {
            string momentData = string.Empty;

            UnityWebRequest www = UnityWebRequest.Get(momentsJsonURL);
            yield return www.Send();

            // Wait until we are done
            while (!www.isDone)
            {
                yield return null;
            }

            momentData = www.downloadHandler.text;
            www.Dispose();

            // An empty body leaves the current playlist and views untouched.
            if (!string.IsNullOrEmpty(momentData))
            {
                DeserializeAndSendToView(momentData);
            }
        }

        private void DeserializeAndSendToView(string json_string)
        {
            // A new MomentsSet replaces the previous one on every download, including the
            // refreshes of a live set.
            _momentsSetData = JsonUtility.FromJson<MomentsSet>(json_string);

            // The set image goes on the empty-state background, and its tint is set to white so
            // the image shows in its own colours.
            if (momentTabEmptyBackgroundImage != null && !string.IsNullOrEmpty(_momentsSetData.moment_set_image))
            {
                momentTabEmptyBackgroundImage.SetImage(_momentsSetData.moment_set_image);
                momentTabEmptyBackgroundImage.RawImage.color = Color.white;
            }

            //NOTE: This method can be useful for certain game, which need some filtering on the _momentsSetData
            _momentsSetData = FilterData(_momentsSetData);

            // A filter result that is null or has no moments switches to the disabled state and
            // hides the autoplay control, keeping the previous playlist.
            if (_momentsSetData != null && _momentsSetData.moments.Length > 0)
            {
                SetViewActive(true);
            }
            else
            {
                SetViewActive(false);
                GameObjectUtils.SetActiveSafely(autoPlayRoot, false);
                return;
            }

            _add_notification = _momentsSetData.add_notification;
            autoplay = true;

            // The playlist is rebuilt from scratch, so nodes from a previous download are no
            // longer part of it.
            playlist = new LinkedList<ActionMoment>();


            for (var i = 0; i < _momentsSetData.moments.Length; i++)
            {
                var m = _momentsSetData.moments[i];

                // Each POV's video data is written into the current content's ContentVideos,
                // replacing an entry with the same VideoId or appending a new one, so the
                // environment can later load it by id.
                foreach (var momentPov in m.povs)
                {
                    environmentProvider.CurrentContent.Value.ContentVideos.ReplaceOrAppend(v => v.VideoId == momentPov.ID,
                        new ContentVideo
                        {
                            ContentId = environmentProvider.CurrentContent.Value.id,
                            Type = "180",
                            VideoId = momentPov.ID,
                            Videos = momentPov.videoDataList,
                        });
                }

                // playMoment is assigned after AddLast because it needs the node just created; the
                // closure keeps that node, not an index.
                playlist.AddLast(new ActionMoment() { moment = m, type = _type });
                playlist.Last.Value.playMoment = PlayMoment(playlist.Last);
            }

            foreach (TaldeVik.Customization.IReceiver<ActionMoment[], bool>
            view in _views)
            {
                // Every view gets its own array copy of the playlist along with the set's
                // add_notification flag.
                if (_momentsSetData != null && _momentsSetData.moments != null && view != null)
                {
                    view.Receive(playlist.ToArray(), _add_notification);
                }
            }

            // Autoplays the first moment once per tab lifetime, only for a live highlights set;
            // the flag is cleared after the call, so the tutorial check inside that first play
            // still sees it as true and stays silent.
            if(this._momentsSetData != null && this._type == MomentsType.highlights && this._momentsSetData.is_live == true && this.playlist.Count > 0 && this._autoPlayFirstHighlight == true) {
                this.playlist.First.Value.playMoment();
                this._autoPlayFirstHighlight = false;
            }

            // allowPlayAll only toggles the autoplay root when an autoplay button is assigned;
            // otherwise the root keeps its current state.
            if (autoPlayButton != null)
            {
                if (_momentsSetData.allowPlayAll)
                {
                    if (!autoPlayRoot.activeSelf)
                    {
                        autoPlayRoot.SetActive(true);
                    }
                }
                else
                {
                    if (autoPlayRoot.activeSelf)
                    {
                        autoPlayRoot.SetActive(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Plays the moment stored in the Photon room under LastSelectedMomentKey, wrapped in a new
        /// LinkedListNode that belongs to no list; unlike PlayMoment it does not call
        /// BroadcastPlayingMoment or check the tutorial notification.
        /// </summary>
        protected void PlayRoomCurrentSelectedMoment()
        {
            var actionMoment = JsonUtility.FromJson<ActionMoment>(PhotonNetwork.room.customProperties[LastSelectedMomentKey].ToString());

            if(actionMoment != null && actionMoment.moment != null)
            {
                // Autoplay is switched off and the playing node cleared before the new video is
                // loaded.
                VideoManager.Instance.isAutoPlay = false;
                VideoManager.Instance.playingMoment = null;

                var m = actionMoment.moment;

                var node = new LinkedListNode<ActionMoment>(actionMoment);

                var momentPov = m.povs.FirstOrDefault(pov => pov.ID == m.pov);
                if (momentPov != null)
                {
                    RefreshPovs(m);
                    RefreshExtraData(m);
                    PlayMomentVideo(node, m, momentPov.videoDataList);
                }
                else
                {
                    UnityEngine.Debug.LogError("You have to specify a video data on the backend which correspond to the best POV.");
                }
            }
            else
            {
                UnityEngine.Debug.Log("Moment is null");
            }
        }

        /// <summary>
        /// Hook for subclasses to filter or replace the parsed set; the base returns it unchanged,
        /// and a null result is treated as an empty set.
        /// </summary>
        protected virtual MomentsSet FilterData(MomentsSet momentsSet)
        {
            return momentsSet;
        }

        /// <summary>
        /// Method that will setup play moment on moment playlist. It allows all tabs that inherit this class to play the moment the same way.
        /// </summary>
        /// <param name="actionMoment">Action moment.</param>
        private Action PlayMoment(LinkedListNode<ActionMoment> actionMoment)
        {
            // The closure reads actionMoment.Value when it is invoked, not when it is built, and
            // first resets VideoManager's autoplay flag and playing node; PlayFirstMoment turns
            // autoplay back on after calling it.
            Action play = () => 
            {
                VideoManager.Instance.isAutoPlay = false;
                VideoManager.Instance.playingMoment = null;

                var m = actionMoment.Value.moment;

                // The moment's pov id picks which POV's video data to play; with no match no video
                // loads.
                var momentPov = m.povs.FirstOrDefault(pov => pov.ID == m.pov);
                if (momentPov != null)
                {
                    // The POV video data is refreshed in the environment before PlayMomentVideo
                    // asks the provider to load that POV.
                    BroadcastPlayingMoment(actionMoment);
                    RefreshPovs(m);
                    RefreshExtraData(m);
                    PlayMomentVideo(actionMoment, m, momentPov.videoDataList);

                }

                else
                {
                    UnityEngine.Debug.LogError("You have to specify a video data on the backend which correspond to the best POV.");
                }
                
                // Shows the tutorial at most once per device: the first-highlight autoplay must be
                // done, the room type must not be variable_audience, and no stored flag may exist;
                // the flag is then saved to PlayerPrefs. A tab that never autoplays a highlight
                // keeps _autoPlayFirstHighlight true and never shows it.
                if (!_autoPlayFirstHighlight && matchmakingClient.RoomState.Value.RoomType != RoomType.variable_audience && !hasShownTutorial)
                {
                    var notification = new TaldeVik.Notifications.Notification(
                        TaldeVik.Notifications.NotificationViewType.MainConsoleNotificationBar);
                    notification.Title = LocManager.LocalizeString("914HPESAS0");
                    notification.Body = LocManager.LocalizeString("5NV7HN0M8L");
                    notification.Show(TimeSpan.FromSeconds(30));
                    PlayerPrefs.SetInt(HAS_SHOWN_NOTIFICATION, 1);
                    PlayerPrefs.Save();
                    hasShownTutorial = true;
                }
            };

            return play;
        }

        /// <summary>
        /// Subclass hook called before the video loads; the base does nothing.
        /// </summary>
        protected virtual void RefreshExtraData(Moment moment)
        {
           //do nothing 
        }

        /// <summary>
        /// Subclass hook called only from PlayMoment with the node being played; the base does
        /// nothing.
        /// </summary>
        protected virtual void BroadcastPlayingMoment(LinkedListNode<ActionMoment> actionMoment)
        {
            //do nothing
        }

        /// <summary>
        /// For each POV of the moment, takes the first content video with the same VideoId and
        /// replaces its Videos with the moment's video data; the lookup is dropped if the tab is
        /// disabled first. A POV with no video data makes the sequence throw an ArgumentException
        /// inside Do.
        /// </summary>
        protected void RefreshPovs(Moment moment)
        {
            bool urlChanged = false;
            foreach (GamePOV momentPOV in moment.povs)
            {
                environmentProvider.CurrentContentVideo.FirstOrDefault(x => x.VideoId == momentPOV.ID)
                    .Where(pov => pov != null)
                    .TakeUntilDisable(this)
                    .Do(pov =>
                    {
                        if (momentPOV.videoDataList != null && momentPOV.videoDataList.Length > 0)
                        {
                            urlChanged = (pov.Videos[0].uri == momentPOV.videoDataList[0].uri) || urlChanged;
                            
                            pov.Videos = momentPOV.videoDataList;
                        }
                        else
                            throw new ArgumentException("The Moment POV doesn't exists in the POV list for this game.");
                    })
                    .Subscribe();
            }
        }

        /// <summary>
        /// Loads the moment's POV through the environment provider, restarts the screen's time and
        /// records the node as the one VideoManager is playing.
        /// </summary>
        protected void PlayMomentVideo(LinkedListNode<ActionMoment> actionMoment, Moment moment, VideoData[] videoToPlay)
        {
            environmentProvider.LoadContentVideo(moment.pov);
            screen.ResetCurrentTime();
            VideoManager.Instance.playingMoment = actionMoment;
        }

        /// <summary>
        /// Builds a closure that logs a VOD play event under the Moments category with the moment
        /// id and POV.
        /// </summary>
        private Action RecordPlayAnalytics(Moment moment)
        {
            Action play = () => 
            {
                analytics.LogEvent_VODPlayed(ANALYTICS_VOD_CATEGORY, moment.id.ToString(), moment.pov);
            };
            
            return play;
        }

        /// <summary>
        /// Builds a closure that logs the VOD stop event with the same fields plus the playback
        /// time passed to it.
        /// </summary>
        private Action<double> RecordEndAnalytics(Moment moment)
        {
            Action<double> end = (timeSpentInVideoPlayback) =>
            {
                analytics.LogEvent_VODStopped(ANALYTICS_VOD_CATEGORY, moment.id.ToString(), moment.pov, timeSpentInVideoPlayback);
            };
            
            return end;
        }

        /// <summary>
        /// Waits the given seconds of scaled game time frame by frame, refreshes, then starts a new
        /// copy of itself; with a rate of 30 the set is downloaded again about 30, 60 and 90
        /// seconds after the first wait began.
        /// </summary>
        protected IEnumerator StartRefreshTimer(float seconds)
        {
            float targetTime = Time.time + seconds;

            while (Time.time < targetTime)
            {
                yield return null;
            }
            Refresh();
            

            StartPersistentCoroutine(StartRefreshTimer(seconds));
        }

        /// <summary>
        /// Starts a new download of the current momentsJsonURL; the parsed result rebuilds the
        /// playlist and resends it to the views.
        /// </summary>
        protected void Refresh()
        {
            StartPersistentCoroutine(DownloadAndParseData());
        }

        protected void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Shows either the moments view or the disabled-state object, never both.
        /// </summary>
        private void SetViewActive(bool isActive)
        {
            _viewRoot.SetActive(isActive);
            _disabledStateRoot.SetActive(!isActive);
        }

        /// <summary>
        /// Plays the head of the playlist and then turns autoplay on; the order matters because the
        /// play action itself sets isAutoPlay to false.
        /// </summary>
        public void PlayFirstMoment()
        {
            if (playlist.Count > 0)
            {
                playlist.First.Value.playMoment();

                VideoManager.Instance.isAutoPlay = true;
            }
        }

        void OnDisable() {
            errorCatcher.SkipErrorCatch = false;
        }
    }
}
