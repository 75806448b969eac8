/*
 * Zenject installer asset that registers the two serialized configs and the authentication,
 * authorization, view and analytics services for this SSO setup.
 */
using TaldeVik.Security;
using UnityEngine;
using MiriTro.Talvirio;
using Zenject;

[CreateAssetMenu(menuName = "Security/TalvirioSSOInstaller")]
public class TalvirioSSOInstaller : ScriptableObjectInstaller
{
    [SerializeField]
    public TalvirioSSOConfig config;

    [SerializeField]
    public TalvirioDESConfig desConfig;

    public override void InstallBindings()
    {
        Container.Bind<TalvirioSSOConfig>().FromInstance(config).AsSingle();
        Container.Bind<TalvirioDESConfig>().FromInstance(desConfig).AsSingle();

        // One TalvirioAuthentication instance serves as both IAuthenticationService and
        // IDisposable, which lets the container dispose it.
        Container.Bind<System.IDisposable, IAuthenticationService>().To<TalvirioAuthentication>().AsSingle();
        Container.Bind<IAkamaiAuthorizationService>().To<TalvirioAuthorization>().AsSingle();
        Container.BindInterfacesAndSelfTo<BackendFoxAuthorizationService>().AsSingle();

        // AsCached reuses one instance for this binding only, while the AsSingle bindings share
        // one instance across the container.
        Container.BindInterfacesAndSelfTo<AuthViewController>().AsCached();
        Container.BindInterfacesAndSelfTo<AuthenticationAnalytics>().AsSingle();
    }
}
