/*
 * Connects the TV content source to the rest of the app. Each non-null programming list is stored
 * in the content repository, the loaded content is switched to the matching new entry, and
 * RefreshIntentSignal is fired.
 */
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Security;
using TaldeVik.States;
using System;
using System.Linq;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using Zenject;

public class TvContentSourceBridge : IInitializable, IDisposable
{
    [Inject]
    private ITvContentSource tvSource;

    [Inject]
    private IContentRepository contentRepository;

    [Inject]
    private RefreshIntentSignal refreshIntentSignal;

    [Inject]
    private EnvironmentProvider environmentProvider;

    private IDisposable programmingObserver;
    private IDisposable authorizationObserver;

    public void Initialize()
    {
        programmingObserver =
            tvSource.Programming
            .Debug("Bridge")
            .Where(x => x != null)
            .Do(
            programming =>
            {
                contentRepository.AddTVProgramming(programming);

                var currentContent = environmentProvider.CurrentContent.Value;

                // Content is matched by callsign, and if the new list has the same callsign under
                // another id, that id is loaded. Example: current id 10 and a new entry with the
                // same callsign and id 12 lead to LoadContent(12).
                if(environmentProvider.CurrentContent.Value != null)
                {
                    var newContent = programming.FirstOrDefault(x => x.GetCallsign() == currentContent.GetCallsign());

                    if(newContent != null && newContent.id != currentContent.id)
                        environmentProvider.LoadContent(newContent.id);
                }
                  
                refreshIntentSignal.Fire();
            })
            .Subscribe();

        // Starts the first fetch; its result reaches the subscription above through Programming.
        tvSource.GetLatestProgramming().Subscribe();
    }

    public void Dispose()
    {
        programmingObserver?.Dispose();
        authorizationObserver?.Dispose();
    }
}
