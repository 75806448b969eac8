// Stand-ins for Unity's audio: an AudioSource keeps its clip, volume, loop flag and play state, and
// its time runs on game time while it plays; nothing is heard. A clip keeps its length.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length
        {
            get { return m_Length; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [NonSerialized] float started = -1f;
        [NonSerialized] float offset;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool playOnAwake { get; set; }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool isPlaying
        {
            get { return started >= 0f; }
        }

        /// <summary>Seconds into the clip: held while paused, running on game time while playing.</summary>
        /// <summary>The play position in samples at the output rate.</summary>
        public int timeSamples
        {
            get { return (int)(time * AudioSettings.outputSampleRate); }
        }

        public float time
        {
            get { return isPlaying ? offset + (Time.time - started) : offset; }
            set
            {
                offset = value;
                if (isPlaying) started = Time.time;
            }
        }

        public void Play()
        {
            if (!isPlaying) started = Time.time;
        }

        public void Pause()
        {
            offset = time;
            started = -1f;
        }

        public void Stop()
        {
            offset = 0f;
            started = -1f;
        }
    }
}
