/*
 * Binds one NetworkState together with its interfaces, such as ITickable. NonLazy makes it be
 * created at startup instead of on first injection.
 */
using Redux;
using UnityEngine;
using Zenject;

namespace TaldeVik.States
{
    [CreateAssetMenu(fileName = "NetworkStateInstaller", menuName = "Installers/State/NetworkStateInstaller")]
    public class NetworkStateInstaller : ScriptableObjectInstaller<NetworkStateInstaller>
    {
        public override void InstallBindings()
        {
            base.Container.BindInterfacesAndSelfTo<NetworkState>().FromNew().AsSingle().NonLazy();
        }
    }
}
