/*
 * Registers a single shared TableMenuUIState, injected into the table menu and its analytics.
 */
using TaldeVik.States;
using Zenject;

public class TableMenuUIStateInstaller : MonoInstaller<TableMenuUIStateInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<TableMenuUIState>().AsSingle();
    }
}
