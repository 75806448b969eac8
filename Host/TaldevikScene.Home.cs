/*
 * Scene "Taldevik": the home part (its installers, objects and prefabs), as the scene file holds them.
 * The home (HomeView, with HomeInstaller on its GameObject) has two pages behind its tabs: the
 * spotlight (the backend's contents and the TV programming, a hero tile and featured tiles) and the
 * 360 collection (the replays, eight 4x3 tiles a page, paged by the pagination controls' buttons,
 * which the scene wires to the PagedScrollRectLL). A content opened from a tile goes through the
 * sign-in gate to the EnvironmentProvider, so the 360 replays play in the environment's screens:
 * the older lounge pieces (Video360Installer, Video360Launcher, Virtualized360VidList) belong to the
 * older lobby's "Lounge360" scene (Host/Lounge360Scene.cs), and are not held here.
 */
using System.Collections.Generic;
using Demo;
using TaldeVik.Discovery;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void HomeObjects(List<MonoInstaller> installers)
        {
            installers.Add(new GameObject("Repositories").AddComponent<TaldeVikSceneRepositoriesInstaller>());

            var homeObject = new GameObject("Home");
            homeObject.AddComponent<RectTransform>();
            var home = homeObject.AddComponent<HomeView>();
            var homeInstaller = homeObject.AddComponent<HomeInstaller>();
            Set(homeInstaller, "discoveryTab", DiscoveryTabPrefab());
            Set(homeInstaller, "heroTile", ContentTilePrefab("HeroTile", true));
            Set(homeInstaller, "featuredTile", ContentTilePrefab("FeaturedTile", true));
            Set(homeInstaller, "tile", ContentTilePrefab("Tile4x3", false));
            installers.Add(homeInstaller);

            var tabs = Child<ToggleGroup>(homeObject, "Tabs");
            Set(home, "tabsParent", tabs);
            Set(home, "canvasGroup", homeObject.AddComponent<CanvasGroup>());
            Set(home, "animator", homeObject.AddComponent<Animator>());

            var spotlight = Child<SpotlightView>(homeObject, "Spotlight");
            spotlight.PageTitle = "CDI_TAB_SPOTLIGHT";
            installers.Add(spotlight.gameObject.AddComponent<SpotlightInstaller>());
            var spotlightRoot = Child<RectTransform>(spotlight.gameObject, "Root");
            Set(spotlight, "root", spotlightRoot);
            Set(spotlight, "heroParent", Child<RectTransform>(spotlightRoot.gameObject, "Hero"));
            Set(spotlight, "featuredParent", Child<RectTransform>(spotlightRoot.gameObject, "Featured"));
            var loading = Child<RectTransform>(spotlightRoot.gameObject, "Loading").gameObject;
            loading.SetActive(false);
            Set(spotlight, "loadingIndicator", loading);

            var collection = Child<CollectionView>(homeObject, "Collection");
            collection.PageTitle = "CDI_TAB_360";
            var collectionRoot = Child<RectTransform>(collection.gameObject, "Root");
            collectionRoot.gameObject.SetActive(false);
            Set(collection, "root", collectionRoot);
            var noContent = Child<Text>(collectionRoot.gameObject, "NoContent");
            noContent.gameObject.SetActive(false);
            Set(collection, "noContentMessage", noContent.transform);

            var scroll = Child<PagedScrollRectLL>(collectionRoot.gameObject, "PagedScrollRect");
            scroll.gameObject.AddComponent<RectTransform>();
            Set(scroll, "content", Child<RectTransform>(scroll.gameObject, "Content"));

            var pagination = Child<PaginationControls>(collectionRoot.gameObject, "Pagination");
            var next = Child<Button>(pagination.gameObject, "Next");
            var previous = Child<Button>(pagination.gameObject, "Previous");
            next.onClick.AddListener(scroll.NextPage);
            previous.onClick.AddListener(scroll.PreviousPage);
            Set(pagination, "nextButton", next);
            Set(pagination, "prevButton", previous);
            Set(pagination, "textMesh", Child<TextMeshProUGUI>(pagination.gameObject, "PageNumber"));

            var collectionInstaller = collection.gameObject.AddComponent<CollectionInstaller>();
            Set(collectionInstaller, "page", CollectionPagePrefab());
            Set(collectionInstaller, "pagedScrollRect", scroll);
            installers.Add(collectionInstaller);

            Set(home, "pages", new ContentPage[] { spotlight, collection });
        }

        static DiscoveryTab DiscoveryTabPrefab()
        {
            var prefab = EngineLoop.NewAsset("DiscoveryTab");
            var tab = prefab.AddComponent<DiscoveryTab>();
            tab.TabToggle = prefab.AddComponent<Toggle>();
            tab.Animator = prefab.AddComponent<Animator>();
            Set(tab, "titleField", Child<TextMeshProUGUI>(prefab, "Title"));
            return tab;
        }

        static CollectionPage CollectionPagePrefab()
        {
            var prefab = EngineLoop.NewAsset("CollectionPage");
            prefab.AddComponent<RectTransform>();
            var page = prefab.AddComponent<CollectionPage>();
            page.contentParent = Child<RectTransform>(prefab, "Tiles");
            return page;
        }

        /// <summary>A content tile: the hero and featured tiles show every text, the 4x3 tile the titles and tags.</summary>
        static ContentTile ContentTilePrefab(string name, bool subtitles)
        {
            var prefab = EngineLoop.NewAsset(name);
            prefab.AddComponent<RectTransform>();
            var tile = prefab.AddComponent<ContentTile>();
            Set(tile, "rootCanvas", prefab.AddComponent<Canvas>());
            Set(tile, "canvasGroup", prefab.AddComponent<CanvasGroup>());
            Set(tile, "DATE_FORMAT_TIME", "MMM d, h:mm tt");
            Set(tile, "DATE_FORMAT_YEAR", "MMM d, yyyy");

            var background = Child<RawImage>(prefab, "Background");
            tile.backgroundImage = background.gameObject.AddComponent<Core.URLImage>();
            tile.loadingImage = new Sprite { name = "Loading", texture = new Texture2D(1, 1) };
            tile.watchNow = new Sprite { name = "WatchNow" };
            tile.remindMe = new Sprite { name = "RemindMe" };

            tile.button = Child<Button>(prefab, "Button");
            tile.buttonImage = tile.button.gameObject.AddComponent<Image>();
            tile.buttonText = Child<TextMeshProUGUI>(tile.button.gameObject, "Text");
            tile.authLockImage = Child<Image>(prefab, "AuthLock");
            tile.outlineImage = Child<Image>(prefab, "Outline");
            tile.loadingSpinner = Child<RectTransform>(prefab, "LoadingSpinner").gameObject;

            tile.titleA = Child<TextMeshProUGUI>(prefab, "TitleA");
            tile.titleB = Child<TextMeshProUGUI>(prefab, "TitleB");
            if (subtitles)
            {
                tile.subtitleA = Child<TextMeshProUGUI>(prefab, "SubtitleA");
                tile.subtitleB = Child<TextMeshProUGUI>(prefab, "SubtitleB");
            }
            tile.tagA = Child<TextMeshProUGUI>(prefab, "TagA");
            tile.tagBgameObject = Child<RectTransform>(prefab, "TagB").gameObject;
            tile.tagBImage = tile.tagBgameObject.AddComponent<Image>();
            tile.tagB = Child<TextMeshProUGUI>(tile.tagBgameObject, "Text");
            return tile;
        }
    }
}
