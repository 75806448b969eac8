/*
 * Plays video on Android through a native LLPlayer Java object that renders into the base class's
 * media surface. Prepare builds the Java object once, either appending an access token to the URI
 * or passing it as an API token. It then subscribes to ExoEventBroadcaster's static state and
 * error events, calls prepare and starts a 2 second timer. When the timer ends, the stored
 * callback runs and the media counts as prepared, whatever the native state is by then. Native
 * state reports arrive in HandleStateChanged, and UpdateState maps them, together with
 * mediaPaused, onto PlayerState. For live streams, Pause stops and releases the Java object, and
 * Play prepares it again.
 */
using TaldeVik;
using System;
using System.Collections;
using UnityEngine;

namespace TaldeVik.MediaPlayer
{
    public class AndroidExoPlayer : AndroidPlayerBase
    {
        public override bool flipY
        {
            get
            {
                return false;
            }
        }

        public override bool scaleTexture
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The base call sets up the surface and the Idle state. A broadcaster object is then made
        /// to exist so native callbacks have a receiver.
        /// </summary>
        public override void Init()
        {
            base.Init();
            InitializeExoCallbackHandler();
        }

        /// <summary>
        /// The numeric value is cast to int and passed unchanged to the Java constructor, so
        /// renumbering these members changes what is sent.
        /// </summary>
        private enum Format
        {
            DASH = 0,
            SS = 1,
            HLS = 2,
            OTHER = 3
        }

        private const float MaxPrepareTime = 2f; //If our media player hasn't prepared by this time, "capture" the movie texture early and prepare the player manually
        public const string CallbackHandlerGameObjectName = "ExoCallbackHandler"; //The name of the gameObject the Native exo plugin uses to send callbacks
        /// <summary>
        /// mediaPaused picks Paused or Playing for a Ready state and triggers the live restart in
        /// Play. firstTimeReady makes the first Ready after each Prepare swap in the media texture.
        /// playOnPrepare is set only by a live restart.
        /// </summary>
        private bool mediaPrepared;
        private bool mediaPaused;
        private bool firstTimeReady;
        private bool playOnPrepare;
        private Format mediaFormat = Format.OTHER;
        private SolveTor.VideoData videoParams;
        private TaldeVik.Security.AccountTokens tokens;
        private AndroidJavaObject mediaPlayer;
        private System.Action prepareCallback;
        private ExoPlaybackState exoState = ExoPlaybackState.Idle;

        private void InitializeExoCallbackHandler()
        {
            // Callbacks are communicated from ExoPlayerNative.jar (Java) to here via messages on
            // the unity thread, sent to the gameObject named CallbackHandlerGameObjectName.
            if (ExoEventBroadcaster.Instance == null)
            {
                // Native messages are addressed by this object's name. The component claims
                // Instance only in its own Start, so a second object created before that would
                // destroy itself in Start.
                GameObject g = new GameObject(CallbackHandlerGameObjectName);
                g.AddComponent<ExoEventBroadcaster>();
            }
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void Prepare(AudioSource[] audioSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, System.Action callback)
        {
            base.Prepare(audioSources, videoParams, tokens, callback);
            this.tokens = tokens;
            mediaPrepared = false;
            firstTimeReady = false;
            // This Enum.Parse overload is case-sensitive, so "dash" throws and falls back to
            // OTHER. A null format throws ArgumentNullException, which is also an
            // ArgumentException and so also gives OTHER.
            try { mediaFormat = (Format) Enum.Parse(typeof(Format), videoParams.format); } catch (ArgumentException)
            {
                Debug.LogError("Invalid or Unsupported format: " + videoParams.format + ". Treating as OTHER.");
                mediaFormat = Format.OTHER;
            }

            // With a null uri the flags are reset but no Java object or timer is created. The
            // callback never runs and IsPrepared stays false.
            if (videoParams.uri == null)
            {
                return;
            }

            this.videoParams = videoParams;

            string uri = PathUtils.GetContentUriFromPath(videoParams.uri);

            AndroidJavaObject currentActivity;
            using (AndroidJavaClass jp = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                currentActivity = jp.GetStatic<AndroidJavaObject>("currentActivity");
            }

            // A new Java object, with the token built into it, is made only when none exists. Stop
            // nulls it, so a re-Prepare after a live Pause builds a fresh one, while a Prepare on
            // a live object reuses it and just calls prepare again.
            if (mediaPlayer == null)
            {
                string apiToken = null;
                if (videoParams.tokenType == "akamai")
                {
                    if (tokens != null && tokens.akamai != null)
                    {
                        // Example: a uri ending in "/a.mpd" becomes "/a.mpd?" followed by the
                        // token text.
                        uri += "?" + tokens.akamai.token;
                    }
                }
                else if (videoParams.tokenType == "zentatia_epg")
                {
                    // Unlike the akamai branch, tokens and the zentatia_epg entry are not
                    // null-checked here.
                    apiToken = tokens.zentatia_epg.token;
                }

                mediaPlayer = new AndroidJavaObject("com.taldevik.llplayer.player.LLPlayer",
                            currentActivity, (int) mediaFormat, uri, apiToken);
                SetSurface(mediaPlayer, videoParams.width, videoParams.height);

                // The events are static, so each instance subscribes its own handlers. Stop
                // removes both, which ties the subscriptions to the Java object's lifetime.
                ExoEventBroadcaster.onStateChanged += HandleStateChanged;
                ExoEventBroadcaster.onError += HandleOnError;
            }

            try
            {
                mediaPlayer.Call("prepare");
                // Stored only if prepare did not throw; on failure the callback is dropped and the
                // media is not marked prepared.
                prepareCallback = callback;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return;
            }

            // An earlier timer is not cancelled. When it fires again it finds the callback already
            // cleared and only sets the prepared flag.
            StartCoroutine(PrepareCoroutine());
        }

        private IEnumerator PrepareCoroutine()
        {
            // Readiness is purely time based here. The native Ready state only affects exoState
            // and the texture swap.
            yield return new WaitForSeconds(MaxPrepareTime);
            VideoPrepared();
        }

        private void VideoPrepared()
        {
            if (prepareCallback != null)
            {
                // The callback is cleared after it runs, so it runs at most once per Prepare.
                prepareCallback.Invoke();
                prepareCallback = null;
            }

            if (playOnPrepare)
            {
                Play();
                playOnPrepare = false;
            }

            mediaPrepared = true;

         
        }
        public override bool IsPrepared()
        {
            return mediaPrepared;
        }

        public override void Play()
        {
            // A live Pause released the Java object, so resuming needs a full Prepare with the
            // stored parameters. The callback passed along is null once VideoPrepared has run.
            // playOnPrepare makes the next VideoPrepared call Play, 2 seconds later.
            if (this.videoParams.isLive && this.mediaPaused)
            {
                Prepare(this.audioSources, this.videoParams, this.tokens, this.prepareCallback);
                this.playOnPrepare = true;
            }
            else
            {
                base.Play();
                this.mediaPlayer.Call("setPlayWhenReady", true);
            }

            // This runs before mediaPaused is cleared. Example: resuming a paused stream whose
            // exoState is Ready still maps to Paused here, and Playing comes with the next native
            // state report.
            this.UpdateState();
            mediaPaused = false;
        }

        public override void Pause()
        {
            // For live streams Pause becomes Stop, so the reported state is Ended rather than
            // Paused.
            if (this.videoParams.isLive)
            {
                Stop();
            }
            else
            {
                base.Pause();
                this.mediaPlayer.Call("setPlayWhenReady", false);
            }

            this.UpdateState();
            mediaPaused = true;
        }

        public override void Stop()
        {
            base.Stop();
            if (mediaPlayer != null)
            {
                mediaPlayer.Call("stop");
                mediaPlayer.Call("release");
                mediaPlayer = null;
            }

            // Ended is forced here because the handlers are removed right after, so no further
            // native reports arrive.
            this.exoState = ExoPlaybackState.Ended;
            this.UpdateState();

            ExoEventBroadcaster.onStateChanged -= HandleStateChanged;
            ExoEventBroadcaster.onError -= HandleOnError;

            mediaPrepared = false;
        }


        public override bool IsPlaying()
        {
            // Ready counts as playing even while paused, because the playWhenReady value from
            // native reports is not kept.
            return this.exoState == ExoPlaybackState.Buffering || this.exoState == ExoPlaybackState.Ready;
        }

        public override void SetLooping(bool isLooping)
        {
            base.SetLooping(isLooping);
            Debug.LogError("ExoPlayer doesn't currently support Looping");
        }

        public override long GetDuration()
        {
            // Returns 0 when there is no Java object, for example after Stop or a live Pause.
            if (mediaPlayer == null)
            {
                return 0;
            }
            return mediaPlayer.Call<long>("getDuration");
        }

        public override long GetCurrentPosition()
        {
            if (mediaPlayer == null)
            {
                return 0;
            }
            return mediaPlayer.Call<long>("getCurrentPosition");
        }

        public override void SeekTo(long position)
        {
            // Live streams ignore seeks entirely, including the base class bookkeeping.
            if (!this.videoParams.isLive)
            {
                base.SeekTo(position);

                if (mediaPlayer != null)
                {
                    // The JNI signature (J)V passes the position as a Java long without narrowing.
                    IntPtr methodID = AndroidJNI.GetMethodID(mediaPlayer.GetRawClass(), "seekTo", "(J)V");
                    AndroidJNI.CallVoidMethod(mediaPlayer.GetRawObject(), methodID, new[] { new jvalue { j = position } });
                }
            }
        }

        private void HandleStateChanged(ExoPlaybackState state, bool playWhenReady)
        {
            this.exoState = state;
            
            // The first Ready after each Prepare replaces the placeholder texture with the media
            // texture. Prepare resets firstTimeReady.
            if (!firstTimeReady && state == ExoPlaybackState.Ready)
            {
                ApplyMediaTexture();
                firstTimeReady = true;
            }

            this.UpdateState();
        }

        private void UpdateState()
        {
            // Idle is the fallback for any exoState value not listed below.
            MediaPlayerBase.PlayerState newState = MediaPlayerBase.PlayerState.Idle;
            switch (this.exoState)
            {
                case ExoPlaybackState.Idle:
                    newState = MediaPlayerBase.PlayerState.Idle;
                    break;
                case ExoPlaybackState.Preparing:
                    newState = MediaPlayerBase.PlayerState.Preparing;
                    break;
                case ExoPlaybackState.Buffering:
                    newState = MediaPlayerBase.PlayerState.Buffering;
                    break;
                case ExoPlaybackState.Ready:
                    if (this.mediaPaused)
                    {
                        newState = MediaPlayerBase.PlayerState.Paused;
                    }
                    else
                    {
                        newState = MediaPlayerBase.PlayerState.Playing;
                    }
                    break;
                case ExoPlaybackState.Ended:
                    newState = MediaPlayerBase.PlayerState.Ended;
                    break;
            }

            // SetState is called only on an actual change.
            if (this.GetState() != newState)
            {
                this.SetState(newState);
            }
        }
    }
}
