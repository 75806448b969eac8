/*
 * Zenject installer asset for the Ellezo sign-in: binds the inspector-set config and
 * EllezoAuthentication under its interfaces, plus the same stub, authorization, view and analytics
 * bindings the Telroria installer uses; AuthViewController is AsCached, the rest AsSingle.
 */
using TaldeVik.Security;
using UnityEngine;
using Zenject;

namespace MiriTro.Ellezo
{
    [CreateAssetMenu(menuName = "Security/Ellezo")]
    public class EllezoAuthInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        EllezoAuthAPI.Config config;
        
        public override void InstallBindings()
        {
            Container.Bind<EllezoAuthAPI.Config>().FromInstance(config).AsSingle();
            Container.BindInterfacesAndSelfTo<EllezoAuthentication>().AsSingle();
            Container.Bind<IAkamaiAuthorizationService>().To<StubAuthorizationService>().AsSingle();
            Container.BindInterfacesAndSelfTo<BackendFoxAuthorizationService>().AsSingle();
            Container.BindInterfacesAndSelfTo<AuthViewController>().AsCached();
            Container.BindInterfacesAndSelfTo<AuthenticationAnalytics>().AsSingle();
        }
    }
}
