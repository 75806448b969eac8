/*
 * Binds one LocManager, created with new, as itself and its interfaces. Lazy defers its creation
 * until it is resolved.
 */
using UnityEngine;
using Zenject;

namespace LorraRex
{
    [CreateAssetMenu(fileName = "LocManagerInstaller", menuName = "Installers/LocManagerInstaller")]
    public class LocInstaller : ScriptableObjectInstaller<LocInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<LocManager>().FromNew().AsSingle().Lazy();
        }
    }
}
