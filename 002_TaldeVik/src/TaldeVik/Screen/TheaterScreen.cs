/*
 * Plays the first video of a ContentVideo on an injected AVPro MediaPlayer, which Start hands to
 * this object's ApplyToMesh so the picture lands on its mesh.
 */
using System;
using System.Linq;
using TaldeVik.Data.Repositories;
using TaldeVik.Security;
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Screen
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
    public class TheaterScreen : MonoBehaviour, IScreen
    {
        [Inject]
        MediaPlayer mediaPlayer;

        [Inject]
        IFoxAuthorizationService authorizationService;

        public IMediaControl MediaControl => mediaPlayer.Control;

        private void Start()
        {
            GetComponent<ApplyToMesh>().Player = mediaPlayer;
        }

        public void Play(ContentVideo contentVideo)
        {
            // A null Videos list, no entries, or an empty first uri ends the call without touching
            // the player.
            string videoUrl = contentVideo.Videos?.FirstOrDefault()?.uri;

            if (string.IsNullOrEmpty(videoUrl))
                return;

            // Passed by ref, so the helper can replace both the player and the URL before anything
            // is opened.
            MediaPlayerUtils.PrepareMediaPlayer(contentVideo.TokenType, authorizationService, ref mediaPlayer, ref videoUrl);

            // The final true asks the player to start playback once the media opens.
            mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoUrl, true);
        }

        public IObservable<Unit> SetActive(bool active)
        {
            gameObject.SetActive(active);

            // Emits a single Unit immediately, since the toggle is synchronous.
            return Observable.ReturnUnit();
        }
    }
}
