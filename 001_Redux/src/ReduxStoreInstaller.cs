/*
 * Registers a single Store built from the serialized settings, then runs each listed state
 * installer against the same container so its state bindings can receive that Store.
 */
using System.Collections.Generic;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Redux
{
    [CreateAssetMenu(fileName = "ReduxStoreInstaller", menuName = "Installers/ReduxStoreInstaller")]
    public class ReduxStoreInstaller : ScriptableObjectInstaller<ReduxStoreInstaller>
    {
        [SerializeField]
        Store.Settings settings;

        [SerializeField]
        List<ScriptableObjectInstaller> stateInstallers;
        
        public override void InstallBindings()
        {
            Container.Bind<Store>().FromNew().AsSingle().WithArguments(settings);
            foreach (var installer in stateInstallers)
            {
                Assert.IsNotNull(installer, "Found null installer in '{0}", GetType());

                // Injection comes first so the child installer has this Container before
                // InstallBindings uses it.
                Container.Inject(installer);
                installer.InstallBindings();
            }
        }
    }
}
