/*
 * Follows playback of a chain of linked action moments on an optional media player and exposes
 * itself through a static Instance. Each frame, Update checks whether the current time is within
 * 1.5 seconds of the video's duration. Once per video it then calls EndPlayingMoment, which plays
 * the next linked moment when isAutoPlay is on. Otherwise it loads the content video whose id
 * contains "home" and raises ClipComplete with the finished moment's type. Endvideo seeks to one
 * second before the end, which falls inside that window, so the next Update with a moment set ends
 * it.
 */
using RenderHeads.Media.AVProVideo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TaldeVik
{
    public class VideoManager : Coroutiner
    {
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one returned.
        /// </summary>
        public static VideoManager Instance { get; private set; }

        [Inject(Optional = true)]
        private RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;
        [Inject]
        private Environment.EnvironmentProvider environmentProvider;
        public LinkedListNode<Moments.ActionMoment> playingMoment;
        /// <summary>
        /// Latched after the end is handled, so the end fires once per video. It is cleared only
        /// when the player reports a duration of zero or less.
        /// </summary>
        private bool endVideoWasCalled = false;

        private void Awake()
        {
            Instance = this;
        }


        public float GetTime()
        {

            // Returns zero when no player was injected; otherwise the player's current time in
            // milliseconds.
            if (mediaPlayer != null)
            {
                var player = mediaPlayer;
                if (player != null)
                {

                    return player.Control.GetCurrentTimeMs();
                }
            }
            return 0;
        }


        public void Endvideo()
        {
            // A 60000 ms video seeks to 59000, which is past 60000 - 1500 = 58500, so the next
            // Update ends the moment. A media player must be injected.
            mediaPlayer.Control.SeekFast(mediaPlayer.Info.GetDurationMs() - 1000);
        }

        private void Update()
        {
            if (playingMoment != null && mediaPlayer != null)
            {
                var player = mediaPlayer;
                if (player != null)
                {
                    var mediaPlayerBase = player;
                    if (mediaPlayerBase != null)
                    {
                        var currentVideoDuration = mediaPlayerBase.Info.GetDurationMs();
                        if (currentVideoDuration > 0)
                        {
                            var currentTime = mediaPlayerBase.Control.GetCurrentTimeMs();
                            // For a 60000 ms video, this triggers once the time passes 58500 ms.
                            if (currentTime > 0 && 
                                currentTime > currentVideoDuration - 1500 && 
                                !endVideoWasCalled)
                            {
                                EndPlayingMoment();
                                endVideoWasCalled = true;
                            }
                        }
                        else if (endVideoWasCalled)
                        {
                            endVideoWasCalled = false;
                        }
                    }
                }
            }
        }



        public event System.Action<Moments.MomentsType> ClipComplete;

        public event System.Action PlaylistComplete;

        void EndPlayingMoment()
        {
            if (playingMoment != null && playingMoment.Value != null)
            {
                // Advances to the next node only when one exists and autoplay is on; otherwise it
                // falls back to the home video.
                if(playingMoment.Next != null && isAutoPlay == true)
                {
                    var moment = playingMoment.Next.Value;
                    // Cleared before the next moment starts, so Update stops checking until
                    // playingMoment is assigned again.
                    playingMoment = null;
                    if (moment != null )
                    {
                        // Here ClipComplete is raised only when the next item has no moment data,
                        // and it carries the next item's type.
                        if(ClipComplete!=null && moment.moment == null)
                        {
                            ClipComplete(moment.type);
                        }
                        moment.playMoment();
                        // Autoplay stays on, so the chain keeps going.
                        isAutoPlay = true;
                    }
                }
                else
                {
                    // Matches the video id in lower case, so "home" in any casing matches. The
                    // first match is loaded, and an error is logged when none exists.
                    if (environmentProvider.CurrentContent.Value.ContentVideos != null)
                    {
                        var myvideo = environmentProvider.CurrentContent.Value.ContentVideos.FirstOrDefault(pov => pov.VideoId.ToLower().Contains("home"));
                        if (myvideo != null)
                            environmentProvider.LoadContentVideo(myvideo.VideoId);
                        else
                            Debug.LogError("No Home Setup in this game.");
                    }
                    if (ClipComplete != null)
                    {
                        // The finished moment's type is read before playingMoment is cleared just
                        // below; reversing these two steps would dereference null.
                        ClipComplete(playingMoment.Value.type);
                    }
                    playingMoment = null;
                    // Autoplay is switched off once the chain reaches its end.
                    if(isAutoPlay)
                    {
                        isAutoPlay = false;
                    }
                }
            }
        }
        public static event System.Action OnEnd;
        public bool isAutoPlay;
    }
}
