// Stand-in for monoflow's MPMP video plug-in component: no video is decoded. Load finishes at
// once; the play state, loop flag, rate and position (in seconds) are kept as set.
using System;
using UnityEngine;

namespace monoflow
{
    public class MPMP : MonoBehaviour
    {
        public Action<MPMP> OnError;
        public bool looping;
        public float rate = 1f;

        string path;
        bool playing;
        float position;

        public void SetVideoMaterial(Material material, bool flip)
        {
        }

        public void Load(string videoPath)
        {
            path = videoPath;
            playing = false;
            position = 0f;
        }

        public bool IsLoading()
        {
            return false;
        }

        public bool IsPlaying()
        {
            return playing && path != null;
        }

        public void Play()
        {
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        public void SeekTo(float seconds)
        {
            position = Mathf.Max(0f, seconds);
        }

        public float GetDuration()
        {
            return 0f;
        }

        public float GetCurrentPosition()
        {
            return position;
        }

        public Texture2D GetVideoTexture()
        {
            return null;
        }
    }
}
