using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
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
        
    }

    private void OnDestroy()
    {
        Destroy(highlightCenter);
    }
}
