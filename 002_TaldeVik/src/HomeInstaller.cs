/*
 * Registers the home scene's dependencies. Three ContentTile memory pools are keyed by tile type,
 * and each builds tiles from its own prefab under a named transform group. The HomeView component
 * on this object is bound as a single instance under its interfaces and itself. Tiles get the
 * authentication proxy as their content loader, and discovery tabs come from a prefab factory.
 */
using TaldeVik.Core;
using TaldeVik.Discovery;
using TaldeVik.Environment;
using TaldeVik.MVI;
using TaldeVik.PushNotifications;
using TaldeVik.Security;
using UnityEngine;
using Zenject;

public class HomeInstaller : MonoInstaller<HomeInstaller>
{
    [SerializeField]
    private DiscoveryTab discoveryTab;
    [SerializeField]
    private ContentTile heroTile, featuredTile, tile;

    public override void InstallBindings()
    {
        // Tiles
        Container
            .BindMemoryPool<ContentTile, ContentTile.Pool>()
            .WithId(ContentTile.TileType.Featured)
            .FromComponentInNewPrefab(featuredTile)
            .UnderTransformGroup("FeaturedTilePool");

        // All three pools share the type ContentTile.Pool, so the TileType id is the only thing
        // that tells them apart when one is injected.
        Container
            .BindMemoryPool<ContentTile, ContentTile.Pool>()
            .WithId(ContentTile.TileType.Normal4X3)
            .FromComponentInNewPrefab(tile)
            .UnderTransformGroup("TilePool");

        Container
            .BindMemoryPool<ContentTile, ContentTile.Pool>()
            .WithId(ContentTile.TileType.Hero)
            .FromComponentInNewPrefab(heroTile)
            .UnderTransformGroup("HeroTilePool");

        // Cross-Scene References
        Container
        .BindInterfacesAndSelfTo<HomeView>()
        .FromInstance(gameObject.GetComponent<HomeView>())
        .AsSingle();


        // Content Loader
        Container.Bind<IContentLoader>()
        .To<ContentLoaderAuthenticationProxy>()
        .WhenInjectedInto<ContentTile>();

        Container.BindFactory<DiscoveryTab, DiscoveryTab.Factory>().FromComponentInNewPrefab(discoveryTab);
    }   
}
