/*
 * Adapts an MPMP component to the MediaPlayerBase interface. Prepare adds the component to the
 * target object, binds it to the target's material, appends the access token to the URI when one
 * exists, and loads the video in a coroutine that sets Paused and calls the callback once loading
 * ends. Positions are converted between the base class's milliseconds and MPMP's seconds. Stop
 * destroys the component, so the next Prepare creates a fresh one.
 */
using UnityEngine;
using System.Collections;
using System;

namespace TaldeVik.MediaPlayer
{
    public class MPMPMoviePlayer: MediaPlayerBase
    {
        private monoflow.MPMP mpmp;
        private GameObject targetObject;
        private SolveTor.VideoData videoData;
        public int videoFrameRate = 50; //How often to send frame rate as events
        public float videoPlaybackRate = 1f; //0.5f for slow mo
        private float fps = 0f;

        /// <summary>
        /// MoviePlayer reads these two flags: the Y scale is negated and offset, and the scale
        /// stays at 1.
        /// </summary>
        public override bool flipY { get { return true; } }
        public override bool scaleTexture { get { return false; }}

        public override void Init()
        {
            SetState(PlayerState.Idle);
        }

        public override void SetTarget(GameObject targetObj)
        {
            targetObject = targetObj;
        }

        public override void SetInitialTexture(WWW textureWWW)
        {
        }

        public override void Prepare(AudioSource[] ospSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, Action callback)
        {
            // The base call stores the audio sources so later Play, Pause, Stop, SeekTo and
            // SetLooping calls drive them too.
            base.Prepare(ospSources, videoParams, tokens, callback);

            videoData = videoParams;

            if(mpmp == null)
            {
                mpmp = targetObject.AddComponent<monoflow.MPMP>();
            }
            Material material = targetObject.GetComponent<Renderer>().material;
            mpmp.SetVideoMaterial(material, false);
            SetState(PlayerState.Preparing);

            string videoURL = videoData.uri;
            // A stored token is appended as a query string, giving uri + "?" + token. Without a
            // token, or for the other token type, the URI is used unchanged.
            if (videoData.tokenType == "akamai") {
                if (tokens != null && tokens.akamai != null)
                {
                    videoURL = videoData.uri + "?" + tokens.akamai.token;
                }
            }
            else if (videoData.tokenType == "zentatia_epg")
            {

            }

            // Any earlier handler is removed first, so repeated Prepare calls keep a single
            // ChangeFPS handler.
            FPSCalculator.onFPSChanged -= ChangeFPS;
            // Removing the handler first keeps a single ChangeFPS subscription across repeated
            // Prepare calls.
            FPSCalculator.onFPSChanged += ChangeFPS;

            StartCoroutine(WaitForVideoLoadedCoroutine(videoURL, callback));
            // The coroutine's first step is a yield, so this handler is in place before Load runs
            // on the next frame.
            mpmp.OnError = delegate (monoflow.MPMP MPMP)
            {
                HandleOnError("MPMP Error");
            };
        }

        /// <summary>
        /// After each yield, mpmp is checked again because Stop may have destroyed it in between,
        /// and in that case the callback is never called.
        /// </summary>
        IEnumerator WaitForVideoLoadedCoroutine(string videoURL, Action callback)
        {
            yield return null;
            if (mpmp == null)
                yield break;

            string uri = PathUtils.GetContentUriFromPath(videoURL);
            mpmp.Load(uri);

            while (mpmp != null && mpmp.IsLoading())
            {
                yield return null;
            }

            yield return null;
            if (mpmp == null)
                yield break;

            // The state is set to Paused before the callback so that MoviePlayer's subsequent Play
            // call causes an actual change to Playing.
            SetState(PlayerState.Paused);
            callback();
        }

        public override long GetDuration()
        {
            // Seconds are converted to ms, so 12.5 becomes 12500.
            return (long)(mpmp.GetDuration() * 1000);
        }

        public override long GetCurrentPosition()
        {
            // After Stop the component is gone, so the position reads as 0.
            if (mpmp == null)
            {
                return 0;
            }
            return (long)(mpmp.GetCurrentPosition() * 1000);
        }

        public override Texture GetTexture()
        {
            return mpmp.GetVideoTexture();
        }

        public override bool IsPlaying()
        {
            return mpmp.IsPlaying();
        }

        public override bool IsPrepared()
        {
            return !mpmp.IsLoading();
        }

        public override void SetLooping(bool isLooping)
        {
            base.SetLooping(isLooping);
            mpmp.looping = isLooping;
        }

        public override void Play()
        {
            base.Play();

            mpmp.Play();
            SetState(PlayerState.Playing);
        }

        public override void Pause()
        {
            base.Pause();

            mpmp.Pause();
            SetState(PlayerState.Paused);
        }

        public override void SeekTo(long position)
        {
            // For example, 1500 ms becomes 1.5 s. The base call then moves the audio sources to
            // the same point.
            float posInSec = position * 0.001f;
            mpmp.SeekTo(posInSec);
            base.SeekTo(position);
        }

        public override void Stop()
        {
            // The base call stops the audio sources and releases them before the video component
            // is destroyed.
            base.Stop();

            if (mpmp != null)
            {
                mpmp.Stop();
                Destroy(mpmp);
                mpmp = null;
            }
            
            SetState(PlayerState.Ended);
        }

        public override void SetVideoFramerate (int frameRate)
        {
            videoFrameRate = frameRate;
        }

        public override void SetVideoPlaybackRate (float playBackRate)
        {
            videoPlaybackRate = playBackRate;
        }

        void OnDestroy()
        {
            FPSCalculator.onFPSChanged -= ChangeFPS;
        }

        /// <summary>
        /// On every FPS change, the measured rate is stored and the configured playback rate is
        /// reapplied to the player.
        /// </summary>
        void ChangeFPS (float framerate)
        {
            fps = framerate;
            if (mpmp != null)
                mpmp.rate = videoPlaybackRate;
        }

    }
}
