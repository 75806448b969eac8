/*
 * Registers the UI pin factory and the rig factory, and exposes the scene's UiProvider, which uses
 * both.
 */
using TaldeVik.Environment.Factories;
using TaldeVik.UI;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI
{
public class UiSystemInstaller : MonoInstaller
{
    [SerializeField]
    private UiProvider uiProvider;
    
    public override void InstallBindings()
    {

        Container.BindInterfacesAndSelfTo<UiPinFactory>().AsSingle();

        // POVStadiumView.Factory.Create(UiSource) is served by RigFactory, which builds the rig
        // from the source.
        Container
            .BindFactory<TaldeVik.Environment.UiSource, POVStadiumView, POVStadiumView.Factory>()
            .FromFactory<RigFactory>();

        Container.Bind<UiProvider>().FromInstance(uiProvider).AsSingle();
    }
}
}
