// Stand-in for RenderHeads AVPro Video's MediaPlayer (with its Control/Info): no video is decoded.
// Opening a file keeps its path and the HTTP headers it was opened with (the platform options'
// httpHeaderJson for the running platform) and fires MetaDataReady on the next Update, with
// Started and FirstFrameReady when it autoplays; the playback clock runs on game time while playing; the length is unknown (0), so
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
        void Play();
        void Pause();
        bool IsPlaying();
        bool IsPaused();
        void SeekFast(float timeMs);
        float GetCurrentTimeMs();
        void SetVolume(float volume);
        void SetAudioTrack(int index);
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
        int GetAudioTrackCount();
    }

    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
            StartedBuffering,
            FinishedBuffering,
            ReadyToPlay,
            Stalled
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

        public bool m_Loop;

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

        /// <summary>Not AVPro's: the httpHeaderJson the open video was requested with (null when none).</summary>
        public string OpenedHttpHeaderJson { get; private set; }

        /// <summary>Not AVPro's: the volume and audio track last set through Control.</summary>
        public float Volume { get { return playback.Volume; } }
        public int AudioTrack { get { return playback.AudioTrack; } }

        /// <summary>Not AVPro's: no stream is read, so the Host or a test says how many audio tracks
        /// the opened video has (Info.GetAudioTrackCount); one, as a plain video file has, unless set.</summary>
        public int AudioTrackCount
        {
            get { return playback.audioTrackCount; }
            set { playback.audioTrackCount = value; }
        }

        /// <summary>Not AVPro's: the opened video's length in milliseconds (Info.GetDurationMs), set by the
        /// Host or a test since no stream is read; 0 (unknown, as for a live stream) unless set.</summary>
        public float DurationMs
        {
            get { return playback.durationMs; }
            set { playback.durationMs = value; }
        }

        public IMediaControl Control { get { return playback; } }
        public IMediaInfo Info { get { return playback; } }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(path)) return false;
            CloseVideo();
            VideoLocation = location;
            VideoPath = path;
            OpenedHttpHeaderJson = CurrentPlatformOptions().httpHeaderJson;
            playback.Reset();
            pendingEvents.Enqueue(MediaPlayerEvent.EventType.MetaDataReady);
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
            OpenedHttpHeaderJson = null;
            playback.Reset();
        }

        PlatformOptions CurrentPlatformOptions()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return PlatformOptionsIOS;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return PlatformOptionsMacOSX;
                default:
                    return PlatformOptionsAndroid;
            }
        }

        public void Stop()
        {
            playback.Pause();
        }

        public void Play()
        {
            if (VideoPath != null) playback.Play();
        }

        public void Pause()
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
            float volume = 1f;
            int audioTrack;
            internal int audioTrackCount = 1;

            public void Reset() { playing = false; timeMs = 0f; }
            public void Advance(float ms) { timeMs += ms; }
            public bool IsPlaying() { return playing; }
            public void Play() { playing = true; }
            public void Pause() { playing = false; }
            public bool IsPaused() { return !playing; }
            public void SeekFast(float ms) { timeMs = Mathf.Max(0f, ms); }
            public float GetCurrentTimeMs() { return timeMs; }
            internal float durationMs;
            public float GetDurationMs() { return durationMs; }
            public void SetVolume(float v) { volume = Mathf.Clamp01(v); }
            public float Volume { get { return volume; } }
            public void SetAudioTrack(int index) { audioTrack = index; }
            public int AudioTrack { get { return audioTrack; } }

            public int GetAudioTrackCount() { return audioTrackCount; }
        }
    }
}
