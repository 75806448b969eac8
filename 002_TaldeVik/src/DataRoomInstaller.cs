/*
 * Registers the data-room scene objects assigned in the Inspector with the Zenject container and
 * binds one DataRoomState as a single instance, so every consumer injected from this context
 * shares the same state.
 */
using TaldeVik.DataRoom;
using TaldeVik.States;
using UnityEngine;
using Zenject;

public class DataRoomInstaller : MonoInstaller
{
    [SerializeField]
    private DataRoomScrollList dataScrollList;

    [SerializeField]
    private global::TaldeVik.DataRoom.DataRoom dataRoom;

    [SerializeField] private DataRoomRightPanelView dataRoomRightPanelView;

    public override void InstallBindings()
    {
        Container.BindInstance(dataScrollList);
        Container.BindInstance(dataRoom);
        Container.BindInstance(dataRoomRightPanelView);
        Container.BindInterfacesAndSelfTo<DataRoomState>().AsSingle();
    }
}
