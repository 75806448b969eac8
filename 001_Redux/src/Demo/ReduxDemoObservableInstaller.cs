/*
 * Binds one shared DemoObservableState, created with new, to its own type and to every interface
 * it implements.
 */
using Zenject;

namespace Redux.Demo
{
    public class ReduxDemoObservableInstaller : MonoInstaller<ReduxDemoObservableInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DemoObservableState>().FromNew().AsSingle();
        }
    }
}
