/*
 * Binds one ReactiveState to each interface it implements, so the container treats it as
 * IDisposable and calls its Dispose.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.ReactiveStores
{
    [CreateAssetMenu(menuName = "Installers/Reactive Store Installer")]
    public class ReactiveStoreInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo(typeof(ReactiveState)).AsSingle();
        }
    }
}
