// Stand-ins for UnityEngine.Video: a VideoClip is its name and length; a VideoPlayer shows
// nothing but plays its clip in game time and raises loopPointReached when the clip's length has
// passed, or errorReceived when asked to play without a clip.
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] double m_Length;

        public double length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }
    }

    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        [SerializeField] VideoClip m_Clip;
        [NonSerialized] bool playing;
        [NonSerialized] double time;

        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                playing = false;
                time = 0;
            }
        }

        public void Play()
        {
            if (m_Clip == null)
            {
                var error = errorReceived;
                if (error != null) error(this, "No video clip to play");
                return;
            }
            playing = true;
        }

        void Update()
        {
            if (!playing || m_Clip == null) return;
            time += Time.deltaTime;
            if (time < m_Clip.length) return;
            playing = false;
            time = 0;
            var handler = loopPointReached;
            if (handler != null) handler(this);
        }
    }
}
