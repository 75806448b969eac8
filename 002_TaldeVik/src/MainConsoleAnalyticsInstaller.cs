/*
 * Registers a single shared MainConsoleAnalytics, also under its interfaces, so the container can
 * reach its IDisposable and dispose it.
 */
using TaldeVik.Analytics;
using Zenject;

public class MainConsoleAnalyticsInstaller : MonoInstaller<MainConsoleAnalyticsInstaller>
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<MainConsoleAnalytics>().AsSingle();
    }
}
