/*
 * Shows a back button only while the current content video has type "360". A click loads the
 * default environment, and once that load emits, the button recenters the headset and sets
 * cdiViewState active.
 */
using System;
using TaldeVik;
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using SolveTor;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class SphereScreenBackButton : MonoBehaviour
{
    [Inject] private readonly EnvironmentProvider environmentProvider;
    [Inject] private readonly CDIViewState cdiViewState;
    [Inject] private readonly IVrHeadset headset;
    
    private void Awake()
    {
        // Hidden until the first non-null content video arrives; null videos are filtered out, so
        // the last visibility stays in place.
        gameObject.SetActive(false);

        environmentProvider.CurrentContentVideo.TakeUntilDestroy(this)
            .Where(contentvideo => contentvideo != null)
            .Subscribe(contentvideo => { gameObject.SetActive(contentvideo.Type == "360"); });

        GetComponent<Button>().onClick.AddListener(OnBackButton);
    }

    void OnBackButton()
    {
        environmentProvider.LoadDefaultEnvironment().Subscribe(_ =>
        {
            headset.Recenter();
            cdiViewState.SetIsActive(true);
        });
    }
}
