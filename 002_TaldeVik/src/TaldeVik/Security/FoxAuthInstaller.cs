/*
 * Zenject installer asset that binds the session request helpers, web-view authentication seeded
 * with the device ID, the session-based authorizer and analytics as shared instances, with the
 * stub for the second authorization interface.
 */
using MiriTro.Fox;
using MiriTro.Fox.FoxAuthAPI;
using UnityEngine;
using Zenject;

namespace TaldeVik.Security
{
    [CreateAssetMenu(menuName = "Security/Fox")]
    public class FoxAuthInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind(typeof(CreateSession)).AsSingle();
            Container.Bind(typeof(RefreshSession)).AsSingle();
            Container.BindInterfacesAndSelfTo<FoxAuthenticationService>().AsSingle().WithArguments(ApplicationState.DeviceID);
            Container.BindInterfacesAndSelfTo<FoxAuthorizationService>().AsSingle();
            Container.Bind<IAkamaiAuthorizationService>().To<StubAuthorizationService>().AsSingle();
            // AsCached, unlike AsSingle, lets other bindings of this type resolve their own
            // instance.
            Container.BindInterfacesAndSelfTo<CDIAuthViewController>().AsCached();
            Container.BindInterfacesAndSelfTo<AuthenticationAnalytics>().AsSingle();
        }
    }
}
