/*
 * Binds a single DemoThunkState (the counter state), created with new, to its own type and to all
 * its interfaces.
 */
using Zenject;

namespace Redux.Demo
{
    public class ReduxDemoInstaller : MonoInstaller<ReduxDemoInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DemoThunkState>().FromNew().AsSingle();
        }
    }
}
