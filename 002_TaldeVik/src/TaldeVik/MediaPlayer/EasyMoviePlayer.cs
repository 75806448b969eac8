/*
 * Plays video through a MediaPlayerCtrl component added to this GameObject, drawing into the
 * target given to SetTarget. Prepare creates the component once, wires up error forwarding and the
 * token, and loads the URL. Update polls the component every frame. It detects READY and fires the
 * callback, then mirrors buffering and playing into PlayerState, and it runs a deferred seek once
 * the component has started. Play, Pause, Stop and SeekTo do their work only after preparation.
 */
using UnityEngine;
using System;

namespace TaldeVik.MediaPlayer
{
    public class EasyMoviePlayer : MediaPlayerBase
    {
        private GameObject targetObject;
        private MediaPlayerCtrl mediaPlayer;
        private System.Action prepareCallback;
      
        public override bool flipY
        {
            get
            {
                return true;
            }
        }

        public override bool scaleTexture
        {
            get
            {
                return false;
            }
        }

        public override void Init()
        {
            SetState(MediaPlayerBase.PlayerState.Idle);
        }

        public override void SetTarget(GameObject targetObj)
        {
            targetObject = targetObj;
        }

        /// <summary>
        /// No placeholder texture is used by this player.
        /// </summary>
        public override void SetInitialTexture(WWW textureWWW)
        {
        }

        private bool isPrepared;
        private SolveTor.VideoData videoParams;
        /// <summary>
        /// A seek is held in nextSeekPosition until the media has started. isPaused stops Update
        /// from overwriting the Paused state.
        /// </summary>
        private long nextSeekPosition;
        private bool seekingRequested;
        private bool isPaused;

        public override void Prepare(AudioSource[] ospSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, System.Action callback)
        {
            base.Prepare(ospSources, videoParams, tokens, callback);

            isPrepared = false;
            isPaused = false;
            this.videoParams = videoParams;
            prepareCallback = callback;

            if (mediaPlayer == null)
            {
                // The component is reused across Prepare calls. Stop destroys it only if the media
                // was prepared, and the next Prepare creates it again.
                mediaPlayer = this.gameObject.AddComponent<MediaPlayerCtrl>();
                mediaPlayer.m_bAutoPlay = false;

                // The target is captured when the component is created, so SetTarget must come
                // before the first Prepare, and later calls do not affect an existing component.
                mediaPlayer.m_TargetMaterial = new GameObject[] { targetObject };
            }

            // Assigning, rather than adding, keeps exactly one error handler across repeated
            // Prepare calls.
            mediaPlayer.OnVideoError = (errorCode, errorCodeExtra) =>
            {
                HandleOnError(errorCode.ToString() + ", " + errorCodeExtra.ToString());
            };

            string url = videoParams.uri;

            //Make sure the token is cleared before it's set if a token type is not specified
            mediaPlayer.authToken = null;
            if (videoParams.tokenType == "akamai")
            {
                if (tokens != null && tokens.akamai != null)
                {
                    // Example: the token is appended as a query string after "?" to the uri.
                    url = videoParams.uri + "?" + tokens.akamai.token;
                }
            }
            else if (videoParams.tokenType == "zentatia_epg")
            {
                // Unlike the akamai branch, tokens and the zentatia_epg entry are not null-checked
                // here.
                mediaPlayer.authToken = tokens.zentatia_epg.token;
            }

            mediaPlayer.Load(url);

            this.SetState(MediaPlayerBase.PlayerState.Preparing);
        }

        public override bool IsPrepared(){
            return isPrepared;
        }

        void Update()
        {
            if (mediaPlayer != null)
            {
                if (!isPrepared)
                {
                    if (mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY)
                    {
                        // isPrepared is set even without a callback, but Paused is reported only
                        // when a callback exists. On the next frame, unless Pause was called,
                        // Update reports Playing or Buffering.
                        isPrepared = true;

                        if (prepareCallback != null)
                        {
                            prepareCallback.Invoke();

                            this.SetState(MediaPlayerBase.PlayerState.Paused);
                        }
                    }
                } else if (!isPaused)
                {
                    // Once prepared and not paused, state is overwritten every frame with Buffering
                    // or Playing.
                    this.SetState(mediaPlayer.IsBuffering ? MediaPlayerBase.PlayerState.Buffering : MediaPlayerBase.PlayerState.Playing);
                }

                // if we had a seek request, now is the time to execute since which point the videoplayer has confirmed it has started
                if (this.seekingRequested && this.HasMediaStarted())
                {
                    this.ExecuteSeekTo(this.nextSeekPosition);
                    this.seekingRequested = false;
                }
            }
        }

        public override void Play()
        {
            base.Play();

            // Before preparation only the base call runs.
            if (this.IsPrepared())
            {
                this.mediaPlayer.Play();
                isPaused = false;
                this.SetState(MediaPlayerBase.PlayerState.Playing);
            }
        }

        public override void Pause()
        {
            base.Pause();

            if (this.IsPrepared())
            {
                this.mediaPlayer.Pause();
                isPaused = true;
                this.SetState(MediaPlayerBase.PlayerState.Paused);
            }
        }

        public override void Stop()
        {
            base.Stop();
            // If the media was never prepared, the component is kept and Ended is not reported.
            if (this.IsPrepared())
            {
                this.mediaPlayer.Stop();
                Destroy(this.mediaPlayer);
                this.mediaPlayer = null;
                this.SetState(MediaPlayerBase.PlayerState.Ended);

            }
            isPrepared = false;
        }


        public override bool IsPlaying()
        {
            if (this.mediaPlayer == null)
            {
                return false;
            }
            return mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
        }

        public override void SetLooping(bool isLooping)
        {
            base.SetLooping(isLooping);
            this.mediaPlayer.SetLooping(isLooping);
        }

        public override long GetDuration()
        {
            if (this.mediaPlayer == null)
            {
                return 0;
            }

            return this.mediaPlayer.GetDuration();
        }

        public override long GetCurrentPosition()
        {
            if (this.IsPrepared())
            {
                return this.mediaPlayer.GetSeekPosition();
            }

            return 0;
        }

        public override void SeekTo(long position)
        {
            // Seeks requested before preparation are dropped rather than queued.
            if (this.IsPrepared())
            {
                nextSeekPosition = position;
                seekingRequested = true;

                // Note that we cannot seek until the plugin actually receives the media
                // this situation can occur if SeekTo() is called before the video has a chance to start
                //  -here it is called in the same frame as prepare, and the plugin has not yet had a chance to request buffers
            }

        }

        private void ExecuteSeekTo(long position)
        {
            base.SeekTo(position);
            
            // The unchecked int cast wraps positions above int.MaxValue.
            this.mediaPlayer.SeekTo((int)position);
        }

        private bool HasMediaStarted()
        {
            return this.mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING
               || this.mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED
               || this.mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END
               || this.mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED;
        }

        /// <summary>
        /// GetTexture, SetLive and Rewind use the component directly, so Prepare must have run
        /// first.
        /// </summary>
        public override Texture GetTexture()
        {
            return mediaPlayer.GetVideoTexture();
        }
        public override void SetLive()
        {
            mediaPlayer.Call_SetLive();
        }

        public override void Rewind(float ms)
        {
            // Both -5000 and 5000 rewind by 5000, because the absolute value is passed.
            mediaPlayer.Call_Rewind(Mathf.Abs(ms));
        }

    }
}
