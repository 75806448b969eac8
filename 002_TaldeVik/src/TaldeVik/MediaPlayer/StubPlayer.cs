/*
 * A back end that shows a still image instead of video. SetTarget remembers the renderer and its
 * original texture, SetInitialTexture swaps in the downloaded image, and Stop destroys that image
 * and restores the original. Prepare completes one frame later, and position and duration are
 * always zero.
 */
using UnityEngine;
using System.Collections;
using System;

namespace TaldeVik.MediaPlayer
{
    public class StubPlayer: MediaPlayerBase
    {
        bool isPlaying = false;
        bool isPrepared = false;
        Texture mainTexture;
        Texture initTexture;
        Renderer renderer;

        public override bool flipY { get { return false; } }
        public override bool scaleTexture { get { return false; }}

        public override void Init()
        {
        }
        public override void SetTarget(GameObject targetObj)
        {
            renderer = targetObj.GetComponent<Renderer>();
            mainTexture = renderer.material.mainTexture;
        }

        /// <summary>
        /// SetTarget must run first, because the renderer is used here.
        /// </summary>
        public override void SetInitialTexture(WWW textureWWW)
        {
            initTexture = textureWWW.texture;
            renderer.material.mainTexture = initTexture;
        }

        /// <summary>
        /// Only the texture this player loaded is destroyed. The renderer's original texture is put
        /// back.
        /// </summary>
        void ClearInitialTexture()
        {
            if (initTexture != null)
            {
                GameObject.Destroy(initTexture);
                initTexture = null;
            }
            renderer.material.mainTexture = mainTexture;
        }
            
        /// <summary>
        /// Audio sources, video data and tokens are ignored, so the base class's audio handling
        /// never runs for this player.
        /// </summary>
        public override void Prepare (AudioSource[] ospSources, SolveTor.VideoData videoParams, TaldeVik.Security.AccountTokens tokens, Action callback)
        {
            SetState(PlayerState.Preparing);
            StartCoroutine(StartVideoPlayer(callback));
        }

        IEnumerator StartVideoPlayer(Action callback)
        {
            yield return null;
            isPrepared = true;
            // The callback runs first. MoviePlayer's callback calls Play, which already sets
            // Playing, so the following SetState raises no second event.
            callback();
            SetState(PlayerState.Playing);
        }

        public override bool IsPrepared()
        {
            return isPrepared; 
        }

        public override void Play()
        {
            isPlaying = true;
            SetState(PlayerState.Playing);
        }

        public override void Pause()
        {
            isPlaying = false;
            SetState(PlayerState.Paused);
        }

        public override void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            SetState(PlayerState.Ended);
            ClearInitialTexture();
        }

        public override bool IsPlaying()
        {
            // Reports playing only between a completed prepare and Stop, after Play and before
            // Pause.
            return isPrepared && isPlaying;
        }

        public override void SetLooping(bool isLooping)
        {
            
        }

        public override long GetDuration()
        {
            return 0;
        }

        public override long GetCurrentPosition()
        {
            return 0;
        }

        public override void SeekTo(long position)
        {
        }
    }
}
