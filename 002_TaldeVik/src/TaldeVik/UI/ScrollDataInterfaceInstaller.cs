/*
 * Declares the scroll-list refresh and clear signals and exposes the serialized SnappingScroll
 * instance. It binds one ScrollDataInterface as itself and IDisposable, created at startup.
 */
using Zenject;

namespace TaldeVik.UI
{

public class ScrollDataInterfaceInstaller : MonoInstaller<ScrollDataInterfaceInstaller>
{
    [UnityEngine.SerializeField]
    private SnappingScroll scroll;

    public override void InstallBindings()
    {
        Container.DeclareSignal<RefreshScrollListSignal>();
        Container.DeclareSignal<ClearScrollListSignal>();
        Container.BindInstance(scroll);
        Container.Bind(typeof(ScrollDataInterface), typeof(System.IDisposable)).To<ScrollDataInterface>().AsSingle().NonLazy();
    }
}
}
