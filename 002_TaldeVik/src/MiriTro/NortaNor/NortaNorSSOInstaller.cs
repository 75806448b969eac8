/*
 * Binds the SSO config asset and the services that make up sign-in and authorization in the
 * Zenject container. The authentication class is bound as one shared instance under both
 * IAuthenticationService and IDisposable, so the container disposes it.
 */
using TaldeVik.Security;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;

namespace MiriTro.NortaNor
{
    [CreateAssetMenu(menuName = "Security/NortaNor SSO")]
    public class NortaNorSSOInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private NortaNorSSOConfig config;

        public override void InstallBindings()
        {
            Container.Bind<NortaNorSSOConfig>().FromInstance(config).AsSingle();
        
            Container.Bind(typeof(IAuthenticationService), typeof(System.IDisposable)).To<NortaNorAuthentication>().AsSingle();
            // Fills the IAkamaiAuthorizationService binding with a stub.
            Container.Bind<IAkamaiAuthorizationService>().To<StubAuthorizationService>().AsSingle();
            Container.BindInterfacesAndSelfTo<BackendFoxAuthorizationService>().AsSingle();

            // AsCached gives one instance for this binding, shared by all the interfaces and the
            // concrete type it exposes.
            Container.BindInterfacesAndSelfTo<AuthViewController>().AsCached();

            Container.BindInterfacesAndSelfTo<AuthenticationAnalytics>().AsSingle();
        }
    }
}
