/*
 * Shared base for the video back ends. It owns the player state, raises onStateChanged only when
 * the state really changes, forwards errors through onError, and keeps a set of audio sources in
 * step with the video. Subclasses store those sources through Prepare and call the base Play,
 * Pause, Stop, SeekTo and SetLooping to drive them alongside their own player. GetCurrentPosition
 * falls back to the first audio source's time. A polling coroutine can infer buffering from a
 * position that stops moving.
 */
using UnityEngine;
using System.Collections;
using System;

namespace TaldeVik.MediaPlayer
{
    public abstract class MediaPlayerBase: Coroutiner
    {
        public event Action<PlayerState> onStateChanged;

        public enum PlayerState
        {
            Idle,
            Preparing,
            Buffering,
            Playing,
            Paused,
            Ended
        }

        public event Action<string> onError;
        /// <summary>
        /// MoviePlayer.SetTextureScale reads these to flip and scale the target material.
        /// </summary>
        public abstract bool flipY { get; }
        public abstract bool scaleTexture { get; }
        private PlayerState state = PlayerState.Idle;
        protected AudioSource[] audioSources;

        public virtual void SetVideoFramerate(int frameRate)
        {
    
        }

        public virtual void SetVideoPlaybackRate(float playBackRate)
        {
        }


        public abstract void Init();

        public abstract void SetTarget (GameObject targetObj);

        public abstract void SetInitialTexture (WWW textureWWW);

        public virtual void Prepare (AudioSource[] ospSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, Action callback)
        {
            audioSources = ospSources;
        }

        public abstract bool IsPrepared();

        public virtual Texture GetTexture()
        {
            return null;
        }

        protected void SetState(PlayerState state)
        {
            // Repeated calls with the same state raise no event, so subclasses may set a state
            // freely.
            if (this.state != state)
            {
                this.state = state;
                Debug.Log(state);
                if (onStateChanged != null)
                {
                    onStateChanged(this.state);
                }
            }
        }

        public PlayerState GetState()
        {
            return state;
        }

        /// <summary>
        /// Subclasses report failures here, and the message is both logged and passed to listeners.
        /// </summary>
        protected void HandleOnError (string errorMessage)
        {
            Debug.Log("MediaPlayer Error: " + errorMessage);

            if (onError != null)
            {
                onError(errorMessage);
            }
        }

        public virtual void Play()
        {
            if (audioSources != null)
            {
                foreach (AudioSource audioSource in audioSources)
                {
                    audioSource.Play();
                }
            }
        }

        public virtual void Pause()
        {
            if (audioSources != null)
            {
                foreach (AudioSource audioSource in audioSources)
                {
                    audioSource.Pause();
                }
            }
        }

        public virtual void Stop ()
        {
            if (audioSources != null)
            {
                foreach (AudioSource audioSource in audioSources)
                {
                    audioSource.Stop();
                }
                // Once stopped, the sources are released, so Play and the other calls do nothing
                // until Prepare stores sources again.
                audioSources = null;
            }
        }

        public abstract bool IsPlaying();

        public virtual void SetLooping (bool isLooping)
        {
            if (audioSources != null)
            {
                foreach (AudioSource audioSource in audioSources)
                {
                    audioSource.loop = isLooping;
                }
            }
        }

        public abstract long GetDuration();

        public virtual long GetCurrentPosition()
        {
            if (audioSources != null && audioSources.Length > 0)
            {
                // The first source's time in seconds becomes ms, so 2.5 gives 2500. With no
                // sources the result is 0.
                return (long)(audioSources[0].time * 1000f);
            }
            return 0;
        }

        public virtual void SeekTo(long position)
        {
            if (audioSources != null)
            {
                foreach (AudioSource audioSource in audioSources)
                {
                    // Each source wraps at its clip length, so 95000 ms on a 60 s clip seeks to 35
                    // s.
                    audioSource.time = (float)(position / 1000.0) % audioSource.clip.length;
                }
            }
        }

        /// <summary>
        /// Both methods do nothing by default. Back ends that support live streams override them.
        /// </summary>
        public virtual void SetLive()
        {

        }

        public virtual void Rewind(float ms)
        {

        }

        long lastposition = 0;
        Coroutine trackingCoroutine = null;
        /// <summary>
        /// Polls every waitTime seconds until the state is Ended. While Playing, an unchanged
        /// position switches the state to Buffering, and a moving position in any state other than
        /// Playing or Paused switches it back to Playing.
        /// </summary>
        IEnumerator TrackBufferingCoroutine(float waitTime)
        {
            while (true)
            {
                var currentState = GetState();
                if (currentState == PlayerState.Ended)
                {
                    yield break;
                }

                var currentPosition = GetCurrentPosition();
                if (currentPosition != lastposition)
                {
                    lastposition = currentPosition;
                    if (currentState != PlayerState.Playing && currentState != PlayerState.Paused)
                    {
                        SetState(PlayerState.Playing);
                    }
                }
                else
                {
                    if (currentState == PlayerState.Playing)
                    {
                        SetState(PlayerState.Buffering);
                    }
                }

                yield return new WaitForSeconds(waitTime);
            }
        }
    }
}
