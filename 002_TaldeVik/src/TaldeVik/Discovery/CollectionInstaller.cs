/*
 * Registers the collection screen's dependencies with Zenject. These are a memory pool that
 * instantiates CollectionPage from the serialized prefab under a "CollectionPages" group, a single
 * CollectionPageProvider served as IPageProvider, and the scene's PagedScrollRectLL, so the
 * provider and the views share one instance.
 */
using Demo;
using UnityEngine;
using Zenject;

namespace TaldeVik.Discovery
{
    public class CollectionInstaller : MonoInstaller<CollectionInstaller>
    {
        [SerializeField]
        private CollectionPage page = default;
        [SerializeField]
        private PagedScrollRectLL pagedScrollRect = default;

        private const int elementsPerPage = 8;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<CollectionPage, CollectionPage.Pool>()
                .FromComponentInNewPrefab(page).UnderTransformGroup("CollectionPages");

            Container.Bind<IPageProvider>().To<CollectionPageProvider>().FromNew().AsSingle();

            Container.Bind<PagedScrollRectLL>().FromInstance(pagedScrollRect);
        }
    }
}
