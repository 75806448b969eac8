/*
 * Starts mosaic playback when the environment switches to mosaic content. Awake connects the
 * injected MediaPlayer to the material and to the playback manager, then subscribes to content
 * changes. SetupMosaic fetches metadata through MosaicRepository, and OnDataUpdate chooses a
 * screen layout and hands it to MosaicPlaybackManager. The loading animation flag is set when the
 * request starts and cleared once playback is shown or the load fails.
 */
using TaldeVik.Analytics;
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using TaldeVik.VideoMosaic;
using RenderHeads.Media.AVProVideo;
using System;
using UnityEngine;
using Zenject;
using TaldeVik.Data.Repositories;
using UniRx;

namespace TaldeVik.VideoMosaic
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;
    public class MosaicSetupManager : MonoBehaviour
    {
        [SerializeField]
        MosaicScreensData screenData;

        [SerializeField]
        private ApplyToMaterial applyToMaterial;

        [SerializeField]
        private Animator loadingUI;

        [Inject]
        MediaPlayer moviePlayer;

        readonly int LOADING_ANIM_BOOl = Animator.StringToHash("Show");

        MosaicRepository repository;

        string mosaicUrl;
        readonly string DATA_ADDRESS = "game";
        bool isPlaying;
        bool isSceneReady;

        [Inject]
        MosaicPlaybackManager mosaicPlaybackManager;
        [Inject]
        EnvironmentProvider environmentProvider;
        [Inject] IGameDataRepository gameDataRepository;
        [Inject] ApplicationState applicationState;

        void Awake()
        {
            applyToMaterial._media = moviePlayer;
            SetupMoviePlayer();

            mosaicPlaybackManager.SetMediaPlayer(moviePlayer);
            repository = new MosaicRepository("MosaicRepository", OnDataUpdate);
            isPlaying = false;

            // Reacts only to non-null content whose video id contains "Mosaic" while this
            // component is active. It looks up the game data by content id and ignores missing
            // data; the subscription ends when this object is destroyed.
            environmentProvider.CurrentContentVideo
                .TakeUntilDestroy(this)
                .Where(content => content != null)
                .Where(contentVideo => contentVideo.VideoId.Contains("Mosaic") && isActiveAndEnabled)
                .SelectMany(contentVideo => gameDataRepository.Find(new GameDataIdSpec(contentVideo.ContentId)))
                .Where(gameData => gameData != null)
                .Subscribe(SetupMosaic);
        }

        void SetupMosaic(BaseGameData gameData)
        {
            // Appends the media capability query string to the metadata URL; an empty or missing
            // URL leaves it null and nothing is loaded.
            mosaicUrl = string.IsNullOrEmpty(gameData.mosaic_url) ? null : $"{gameData.mosaic_url}?{MediaCapabilityUtils.GetMediaCapabilityQueryString()}";
            if (mosaicUrl != null)
            {
                StartMosaic();
            }

            // The load runs asynchronously, so stopping here closes the previous stream before the
            // new data arrives, and StopVideo's reset makes the next PlayVideo rebuild the
            // screens. isPlaying becomes true only in PlayVideo's callback.
            if (isPlaying)
            {
                EndMosaic();
                isPlaying = false;
            }
        }



        public void StartMosaic()
        {
            loadingUI.SetBool(LOADING_ANIM_BOOl, true);
            // Always loads from the web; a failure only hides the loading animation.
            repository.Load(mosaicUrl, false, OnDataUpdate, error => loadingUI.SetBool(LOADING_ANIM_BOOl, false));
        }

        void OnDataUpdate(MosaicMetaData data)
        {
            loadingUI.SetBool(LOADING_ANIM_BOOl, true);

            int activeScreensCount = 0;
            // The count of active quads selects the layout, with one extra screen for the hero.
            data.videoQuads.ForEach(quad => { if (quad.isActive) activeScreensCount++; });

            var setup = screenData.GetScreenSetup(activeScreensCount);
            // Without a matching layout, nothing is played.
            if (setup != null)
            {
                mosaicPlaybackManager.PlayVideo(setup, data, activeScreensCount, () =>
                {
                    loadingUI.SetBool(LOADING_ANIM_BOOl, false);
                    isPlaying = true;
                });
            }
        }


        public void EndMosaic()
        {
            mosaicPlaybackManager.StopVideo();
        }

        void SetupMoviePlayer()
        {
            moviePlayer.m_Loop = true;
        }

    }
}
