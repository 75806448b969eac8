/*
 * Zenject bindings for the fullscreen feature: one FullscreenUIState bound to itself and its
 * interfaces, a FullscreenUI spawned from the serialized prefab, and a single
 * FullscreenController.
 */
using TaldeVik.States;
using TaldeVik.Fullscreen;
using UnityEngine;
using Zenject;

public class FullscreenInstaller : MonoInstaller
{
    [SerializeField]
    FullscreenUI fullscreenUiPrefab;

    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<FullscreenUIState>()
            .FromNew()
            .AsSingle()
            .NonLazy();

        Container.Bind<FullscreenUI>()
            .FromComponentInNewPrefab(fullscreenUiPrefab)
            .AsSingle()
            .NonLazy();

        Container.Bind<FullscreenController>()
            .AsSingle();
    }
}
