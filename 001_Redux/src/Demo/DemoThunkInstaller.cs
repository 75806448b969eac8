/*
 * Binds one shared DemoThunkState, created with new, to its own type and to all its interfaces.
 */
using Zenject;

namespace Redux.Demo
{
    public class DemoThunkInstaller : MonoInstaller<DemoThunkInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DemoThunkState>().FromNew().AsSingle();
        }
    }
}
