/*
 * Rebuilds the data-room scroll list whenever the shared state publishes a results list. Each
 * non-null list fires the clear signal first, then the refresh signal carrying a builder made from
 * that list.
 */
using System;
using Data;
using TaldeVik.Core;
using TaldeVik.States;
using TaldeVik.UI;
using UniRx;
using UnityEngine;
using Zenject;

public class DataRoomScrollList : MonoBehaviour
{
    [Inject] public DataRoomState dataRoomState;

    [Inject] public DataRoomScrollListBuilder.Factory testScrollListBuilder;
    
    [Inject]
    private RefreshScrollListSignal refreshScrollListSignal;

    [Inject]
    private ClearScrollListSignal clearScrollListSignal;
    
    [Inject] public Redux.Store store;

    private void Start()
    {
        // resultsList holds null until a list is dispatched, so this filter skips the null current
        // value that the property hands to a new subscriber.
        dataRoomState.resultsList
            .Where(list => list != null)
            .Subscribe(
                list =>
                {
                    clearScrollListSignal.Fire();
                    refreshScrollListSignal.Fire(testScrollListBuilder.Create(list));
                }
            );
    }

    public class Factory : Factory<DataRoomScrollList>
    {
    }
}
