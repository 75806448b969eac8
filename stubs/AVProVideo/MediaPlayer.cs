// Stand-in for RenderHeads AVPro Video's MediaPlayer (with its Control/Info): no video is decoded.
// Opening a file keeps its path and, when it autoplays, fires Started and FirstFrameReady on the
// next Update; the playback clock runs on game time while playing; the length is unknown (0), so
// nothing finishes by itself (a test can fire FinishedPlaying through Events.Invoke).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None = 0
    }

    public interface IMediaControl
    {
        void Pause();
        void SeekFast(float timeMs);
        float GetCurrentTimeMs();
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
    }

    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing
        }
    }

    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToStreamingAssetsFolder
        }

        [System.Serializable]
        public class PlatformOptions
        {
            public string httpHeaderJson;
        }

        public PlatformOptions PlatformOptionsIOS = new PlatformOptions();
        public PlatformOptions PlatformOptionsMacOSX = new PlatformOptions();
        public PlatformOptions PlatformOptionsAndroid = new PlatformOptions();

        [SerializeField] MediaPlayerEvent m_events = new MediaPlayerEvent();

        readonly Playback playback = new Playback();
        readonly Queue<MediaPlayerEvent.EventType> pendingEvents = new Queue<MediaPlayerEvent.EventType>();

        public MediaPlayerEvent Events
        {
            get
            {
                if (m_events == null) m_events = new MediaPlayerEvent();
                return m_events;
            }
        }

        public FileLocation VideoLocation { get; private set; }
        public string VideoPath { get; private set; }

        public IMediaControl Control { get { return playback; } }
        public IMediaInfo Info { get { return playback; } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(path)) return false;
            CloseVideo();
            VideoLocation = location;
            VideoPath = path;
            playback.Reset();
            if (autoPlay)
            {
                playback.Play();
                pendingEvents.Enqueue(MediaPlayerEvent.EventType.Started);
                pendingEvents.Enqueue(MediaPlayerEvent.EventType.FirstFrameReady);
            }
            return true;
        }

        public void CloseVideo()
        {
            pendingEvents.Clear();
            if (VideoPath == null) return;
            Events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            VideoPath = null;
            playback.Reset();
        }

        public void Stop()
        {
            playback.Pause();
        }

        void Update()
        {
            while (pendingEvents.Count > 0) Events.Invoke(this, pendingEvents.Dequeue(), ErrorCode.None);
            if (VideoPath != null && playback.IsPlaying()) playback.Advance(Time.deltaTime * 1000f);
        }

        void OnDestroy()
        {
            CloseVideo();
        }

        class Playback : IMediaControl, IMediaInfo
        {
            bool playing;
            float timeMs;

            public void Reset() { playing = false; timeMs = 0f; }
            public void Advance(float ms) { timeMs += ms; }
            public bool IsPlaying() { return playing; }
            public void Play() { playing = true; }
            public void Pause() { playing = false; }
            public void SeekFast(float ms) { timeMs = Mathf.Max(0f, ms); }
            public float GetCurrentTimeMs() { return timeMs; }
            public float GetDurationMs() { return 0f; }
        }
    }
}
