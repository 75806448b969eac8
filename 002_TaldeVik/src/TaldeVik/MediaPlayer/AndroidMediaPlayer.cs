/*
 * Plays video through Android's android.media.MediaPlayer, drawn into the base class's surface.
 * Prepare releases any previous Java player and creates a new one. It attaches a proxy listener
 * for onPrepared, calls prepareAsync and starts a coroutine. The coroutine waits at least 2
 * seconds, then until the listener's flag is set. It then reports Paused, runs the callback once,
 * marks the media prepared and swaps in the media texture. Play, Pause and Stop drive the Java
 * object and set PlayerState directly.
 */
using UnityEngine;
using System;
using System.Collections;

namespace TaldeVik.MediaPlayer
{
    public class AndroidMediaPlayer : AndroidPlayerBase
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
        /// The player is treated as prepared after 2 seconds and once the native prepared
        /// callback has fired.
        /// </summary>
        private const float MaxPrepareTime = 2f; //Minimum wait before the movie texture is "captured" and the player is reported prepared
        private bool mediaPrepared;
        private AndroidJavaObject mediaPlayer;
        private Coroutine prepareRoutine;
        private PreparedListener preparedListener;

        /// <summary>
        /// Java calls onPrepared by name through this proxy. The flag is volatile because it is
        /// written from that Java callback and polled by the coroutine.
        /// </summary>
        private class PreparedListener : AndroidJavaProxy
        {
            public volatile bool prepared;

            public PreparedListener() : base("android.media.MediaPlayer$OnPreparedListener") { }

            public void onPrepared(AndroidJavaObject mp)
            {
                prepared = true;
            }
        }

        private System.Action prepareCallback;

      
        public override void Prepare(AudioSource[] ospSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, System.Action callback)
        {
            base.Prepare(ospSources, videoParams, tokens, callback);

            mediaPrepared = false;
            // Cancelling the earlier timer keeps a previous Prepare from firing its callback for
            // the new media.
            if (prepareRoutine != null)
            {
                StopCoroutine(prepareRoutine);
                prepareRoutine = null;
            }

            string uri = PathUtils.GetContentUriFromPath(videoParams.uri);
            // Returns before creating the player or starting the timer; a null uri is reported as
            // an error, so the caller does not wait for the callback.
            if (uri == null)
            {
                SetState(MediaPlayerBase.PlayerState.Idle);
                HandleOnError("No video uri");
                return;
            }

            if (mediaPlayer != null)
            {
                mediaPlayer.Call("release");
                mediaPlayer = null;
            }

            if (mediaPlayer == null)
            {
                // Created anew on each Prepare; a previous instance is released first.
                mediaPlayer = new AndroidJavaObject("android/media/MediaPlayer");
                SetSurface(mediaPlayer, videoParams.width, videoParams.height);
            }

            try
            {
                // A fresh listener each time keeps an earlier prepared flag from carrying over.
                // The coroutine reads this field, so it sees the new listener.
                preparedListener = new PreparedListener();
                mediaPlayer.Call("setOnPreparedListener", preparedListener);
                mediaPlayer.Call("setDataSource", uri);
                mediaPlayer.Call("prepareAsync");
                prepareCallback = callback;

                SetState(MediaPlayerBase.PlayerState.Preparing);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                // On failure the state drops back to Idle and the timer below is not started.
                SetState(MediaPlayerBase.PlayerState.Idle);
                return;
            }

 
			prepareRoutine = StartCoroutine (PrepareCoroutine ());
        }

		private IEnumerator PrepareCoroutine() {

			yield return new WaitForSeconds (MaxPrepareTime);

			// Example: if the native player is prepared at 0.5 s, the coroutine continues at 2 s.
			// If it is prepared at 3.1 s, it continues on the frame after that.
			while (preparedListener != null && !preparedListener.prepared)
				yield return null;

			// Preparation ends in Paused, so playback needs an explicit Play.
			SetState(MediaPlayerBase.PlayerState.Paused);

			if (prepareCallback != null)
			{
				prepareCallback.Invoke();
				prepareCallback = null;
			}

			mediaPrepared = true;

			ApplyMediaTexture();
		}

		public override bool IsPrepared(){
			return mediaPrepared;
		}

        public override void Play()
        {
            base.Play();
            // Play, Pause, SetLooping and similar calls use the Java object directly, so Prepare
            // must have run first.
            mediaPlayer.Call("start");

            if (audioSources != null && audioSources.Length > 0)
            {
                //mute device speakers
                mediaPlayer.Call("setVolume", 0f, 0f);
            }
			
			SetState(MediaPlayerBase.PlayerState.Playing);

            
        }

        public override void Pause()
        {
            base.Pause();
            mediaPlayer.Call("pause");
			SetState(MediaPlayerBase.PlayerState.Paused);

            
        }

        public override void Stop()
        {
            base.Stop();
            // Cancelling the pending prepare keeps the callback from firing after Stop.
            if (prepareRoutine != null)
            {
                StopCoroutine(prepareRoutine);
                prepareRoutine = null;
            }
            if (mediaPlayer != null)
            {
                mediaPlayer.Call("stop");
                mediaPlayer.Call("release");
                mediaPlayer = null;
            }
			mediaPrepared = false;

            SetState(MediaPlayerBase.PlayerState.Ended);

        }


        public override bool IsPlaying(){
            return mediaPlayer != null && mediaPlayer.Call<bool>("isPlaying");
        }
        public override void SetLooping(bool isLooping)
        {
            base.SetLooping(isLooping);
            mediaPlayer.Call("setLooping", isLooping);
        }

        public override long GetDuration()
        {
            // The Java getDuration returns int milliseconds, which are widened to long.
            return mediaPlayer != null ? mediaPlayer.Call<int>("getDuration") : 0;
        }

        public override long GetCurrentPosition(){
            return mediaPlayer != null ? mediaPlayer.Call<int>("getCurrentPosition") : 0;
        }

        public override void SeekTo(long position){
            base.SeekTo(position);

            if (mediaPlayer != null){
                // The (I)V signature takes an int, and the unchecked cast wraps positions above
                // int.MaxValue.
                IntPtr methodID = AndroidJNI.GetMethodID(mediaPlayer.GetRawClass(), "seekTo", "(I)V");
                AndroidJNI.CallVoidMethod(mediaPlayer.GetRawObject(), methodID, new[] { new jvalue { i = (int) position } });
            }

        }
    }
}
