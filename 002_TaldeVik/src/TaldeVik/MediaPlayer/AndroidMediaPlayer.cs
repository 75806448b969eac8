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
        /// After 2 seconds the player is treated as prepared without waiting for the native
        /// prepared callback.
        /// </summary>
        private const float MaxPrepareTime = 2f; //If our media player hasn't prepared by this time, "capture" the movie texture, prepare the player manually, and continue
        private bool mediaPrepared;
        private AndroidJavaObject mediaPlayer;

        private System.Action prepareCallback;

      
        public override void Prepare(AudioSource[] ospSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, System.Action callback)
        {
            base.Prepare(ospSources, videoParams, tokens, callback);

            mediaPrepared = false;

            string uri = PathUtils.GetContentUriFromPath(videoParams.uri);
            // Returns before creating the player or starting the timer, so the callback never
            // fires for a null uri.
            if (uri == null)
            {
                return;
            }

            if (mediaPlayer == null)
            {
                // Created once and reused; a repeated Prepare calls setDataSource again on the
                // same instance.
                mediaPlayer = new AndroidJavaObject("android/media/MediaPlayer");
                SetSurface(mediaPlayer, videoParams.width, videoParams.height);
            }

            try
            {
                mediaPlayer.Call("setDataSource", uri);
                mediaPlayer.Call("prepareAsync");
                prepareCallback = callback;

                SetState(MediaPlayerBase.PlayerState.Preparing);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                // On failure the state drops back to Idle, but the timer below still runs and
                // later reports Paused and prepared.
                SetState(MediaPlayerBase.PlayerState.Idle);
            }

 
			StartCoroutine (PrepareCoroutine ());
        }

		private IEnumerator PrepareCoroutine() {

			yield return new WaitForSeconds (MaxPrepareTime);

			// Reports Paused instead of Playing because a prepared MediaPlayer waits for start.
			SetState(MediaPlayerBase.PlayerState.Paused);

			if (prepareCallback != null)
			{
				prepareCallback.Invoke();
				prepareCallback = null;
			}

			mediaPrepared = true;

			// Swaps the placeholder for the movie texture only after the wait, so early frames
			// show the initial image.
			ApplyMediaTexture();
		}

		public override bool IsPrepared(){
			return mediaPrepared;
		}

        public override void Play()
        {
            base.Play();
            mediaPlayer.Call("start");

            // With external audio sources attached, device output is muted so sound is not played
            // twice.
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
            return mediaPlayer.Call<bool>("isPlaying");
        }
        public override void SetLooping(bool isLooping)
        {
            base.SetLooping(isLooping);
            mediaPlayer.Call("setLooping", isLooping);
        }

        public override long GetDuration()
        {
            // Android's MediaPlayer returns int milliseconds, widened to long for the shared
            // interface.
            return mediaPlayer.Call<int>("getDuration");
        }

        public override long GetCurrentPosition(){
            return mediaPlayer.Call<int>("getCurrentPosition");
        }

        public override void SeekTo(long position){
            base.SeekTo(position);

            if (mediaPlayer != null){
                // The (I)V signature selects seekTo(int); positions above int range wrap when
                // cast.
                IntPtr methodID = AndroidJNI.GetMethodID(mediaPlayer.GetRawClass(), "seekTo", "(I)V");
                AndroidJNI.CallVoidMethod(mediaPlayer.GetRawObject(), methodID, new[] { new jvalue { i = (int) position } });
            }

        }
    }
}
