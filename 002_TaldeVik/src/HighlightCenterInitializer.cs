/*
 * Creates the highlight center once the app has a game. It waits for the first non-null current
 * game and fetches that game's content record. From the record's links it picks the category-feed
 * and clip-feed URLs, registers the record's image assets, and has the factory build the center
 * under this object. The created center is kept in a field so OnDestroy can destroy it.
 */
using System.Linq;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using UniRx;
using UnityEngine;
using Zenject;

public class HighlightCenterInitializer : MonoBehaviour
{
    [Inject] private TaldeVik.HighlightCenter.HighlightCenter.Factory highlightCenterFactory;
    [Inject] private ImageAssetRepository imageAssetRepository;
    [Inject(Optional = true)] private EnvironmentProvider environmentProvider;
    [Inject] private IContentRepository contentRepository;
    [Inject] private TaldeVik.ApplicationState applicationState;

    private TaldeVik.HighlightCenter.HighlightCenter highlightCenter;
    private TaldeVik.BaseGameData game;

    private void Start()
    {
        // The current game's content names the highlight center's feeds: its categories and its clips.
        applicationState.CurrentGame
            .Where(current => current != null && current.game != null)
            .First()
            .Do(current => game = current.game)
            .SelectMany(current => contentRepository.Find(new ContentIdSpec(current.game.id)))
            .Where(content => content != null && content.urls != null)
            .TakeUntilDestroy(this)
            .Subscribe(content =>
            {
                var categoryURL = content.urls.FirstOrDefault(url => url.rel == Content.HighlightsCenterCategories)?.href;
                var videoURL = content.urls.FirstOrDefault(url => url.rel == Content.HighlightsCenterClips)?.href;
                // Both feeds are required: if either link is absent or has an empty href, nothing
                // is registered or created and highlightCenter stays null.
                if (string.IsNullOrEmpty(categoryURL) || string.IsNullOrEmpty(videoURL)) return;
                imageAssetRepository.Add(content.image_assets);
                highlightCenter = highlightCenterFactory.Create(categoryURL, videoURL, transform);
            });
    }

    private void OnDestroy()
    {
        Destroy(highlightCenter);
    }
}
