/*
 * Binds ApplicationState and ScreenState as single instances under their own types and all their
 * interfaces. ApplicationState is created lazily, on first resolve.
 */
using TaldeVik.States;
using UnityEngine;
using Zenject;

namespace TaldeVik
{
    [CreateAssetMenu(fileName = "ApplicationStateInstaller", menuName = "Installers/State/ApplicationStateInstaller")]
    public class ApplicationStateInstaller : ScriptableObjectInstaller<ApplicationStateInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ApplicationState>().FromNew().AsSingle().Lazy();
            Container.BindInterfacesAndSelfTo<ScreenState>().FromNew().AsSingle();
        }
    }
}
