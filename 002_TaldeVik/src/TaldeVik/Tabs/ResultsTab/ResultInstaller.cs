/*
 * Registers the Results tab's shared objects: the scene's InfoEvent and ResultInfoController, one
 * ResultState, and single ResultDataSource and CategoryDataSource instances bound under their
 * interfaces.
 */
using UnityEngine;
using Zenject;
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{ 
    public class ResultInstaller : MonoInstaller
    {
        [SerializeField] private InfoEvent infoEvent;
        [SerializeField] private ResultInfoController resultInfoController;
        public override void InstallBindings()
        {
            Container.BindInstance(infoEvent);
            Container.BindInstance(resultInfoController);
            // A single instance, so every injected consumer sees the same Loading flag and lists.
            Container
                .Bind<ResultState>()
                .AsSingle();
            Container
                .BindInterfacesTo<ResultDataSource>()
                .AsSingle();

          Container
                .BindInterfacesTo<CategoryDataSource>()
                .AsSingle();
        }
    }
}
