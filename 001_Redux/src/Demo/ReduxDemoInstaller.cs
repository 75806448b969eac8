/*
 * Binds a single DemoCountState, created with new, to its own type and to all its interfaces.
 */
using Zenject;

namespace Redux.Demo
{
    public class ReduxDemoInstaller : MonoInstaller<ReduxDemoInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DemoCountState>().FromNew().AsSingle();
        }
    }
}
