/*
 * Zenject installer asset for the Telroria sign-in: binds the inspector config and
 * TelroriaAuthenticationService, plus the same stub, authorization, view and analytics bindings
 * the Ellezo installer uses.
 */
using UnityEngine;
using Zenject;
using TaldeVik.Security;
using MiriTro.Telroria;

[CreateAssetMenu(menuName = "Security/TELRORIA SSO")]
public class TelroriaSSOInstaller : ScriptableObjectInstaller
{
    [SerializeField]
    TelroriaSSOConfig config;
        
    public override void InstallBindings()
    {
        Container.Bind<TelroriaSSOConfig>().FromInstance(config).AsSingle();
        Container.BindInterfacesAndSelfTo<TelroriaAuthenticationService>().AsSingle();
        Container.Bind<IAkamaiAuthorizationService>().To<StubAuthorizationService>().AsSingle();
        Container.BindInterfacesAndSelfTo<BackendFoxAuthorizationService>().AsSingle();
        Container.BindInterfacesAndSelfTo<AuthViewController>().AsCached();
        Container.BindInterfacesAndSelfTo<AuthenticationAnalytics>().AsSingle(); 
    }
}
