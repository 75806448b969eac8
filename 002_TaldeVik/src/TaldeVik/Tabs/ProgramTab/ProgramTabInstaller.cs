/*
 * Binds one shared ProgramTabState and one event data source, registered under each interface it
 * implements.
 */
using Zenject;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ProgramTabState>().AsSingle();
            Container.BindInterfacesTo<ProgramTabEventJsonDataSource>().AsSingle();
        }
    }
}
