/*
 * Zenject installer asset that binds the security interfaces to the stub authentication service,
 * the backend account-token authorizer and an automatic view controller, each as one shared
 * instance.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(menuName = "Security/Generic")]
public class GenericAuthInstaller : ScriptableObjectInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<TaldeVik.Security.IAuthenticationService>().To<StubAuthenticationService>().AsSingle();
        Container.Bind<TaldeVik.Security.IAkamaiAuthorizationService>().To<StubAuthorizationService>().AsSingle();
        Container.BindInterfacesAndSelfTo<TaldeVik.Security.BackendFoxAuthorizationService>().AsSingle();
        // The controller is also bound as IDisposable so the container can dispose it.
        Container.Bind(typeof(TaldeVik.Security.IAuthViewController), typeof(System.IDisposable)).To<TaldeVik.Security.AutomaticAuthViewController>().AsSingle();
    }
}
