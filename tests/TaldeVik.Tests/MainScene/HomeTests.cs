using System.Linq;
using System.Net;
using System.Reflection;
using MiriTro.Fox;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Discovery;
using TaldeVik.Environment;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The main scene, seen through its home: the tiles of its pages, its tabs, the current content.</summary>
    public abstract class HomeTest : MainSceneTest
    {
        /// <summary>The tiles a page shows.</summary>
        protected static ContentTile[] Tiles<T>() where T : ContentPage
        {
            var page = Object.FindObjectOfType<T>();
            return page.GetComponentsInChildren<ContentTile>().Where(t => t.gameObject.activeInHierarchy).ToArray();
        }

        /// <summary>The titles of the tiles a page shows, "titleA/titleB" each.</summary>
        protected static string[] Titles<T>() where T : ContentPage
        {
            return Tiles<T>().Select(t => t.titleA.text + "/" + t.titleB.text).ToArray();
        }

        protected static ContentTile Tile<T>(string title) where T : ContentPage
        {
            return Tiles<T>().First(t => t.titleA.text == title || t.titleB.text == title);
        }

        /// <summary>The home's tab of the given page (the tabs stand in the order of the pages).</summary>
        protected static DiscoveryTab Tab(int page)
        {
            return Object.FindObjectOfType<HomeView>().GetComponentInChildren<ToggleGroup>().transform.GetChild(page).GetComponent<DiscoveryTab>();
        }

        protected static Button PageButton(string name)
        {
            return Object.FindObjectOfType<CollectionView>().GetComponentsInChildren<Button>(true).First(b => b.name == name);
        }

        protected static IReadOnlyReactiveProperty<Content> CurrentContent
        {
            get { return Scene.Resolve<EnvironmentProvider>().CurrentContent; }
        }

        protected static string CurrentId
        {
            get { return CurrentContent.Value == null ? null : CurrentContent.Value.id; }
        }

        /// <summary>The content the repository finds by id (it answers at once from what it holds).</summary>
        protected static Content Find(string id)
        {
            Content found = null;
            Scene.Resolve<IContentRepository>().Find(new ContentIdSpec(id)).Subscribe(content => found = content);
            return found;
        }
    }

    /// <summary>The home of the main scene: the spotlight, the 360 collection and opening a content from a tile.</summary>
    public class HomeTests : HomeTest
    {
        /// <summary>The TV provider's session answers: the user is authorized (there is no session server here).</summary>
        static void Authorize()
        {
            var service = (FoxAuthorizationService)Scene.Resolve<IFoxAuthorizationService>();
            var authorized = (ReactiveProperty<bool>)typeof(FoxAuthorizationService).GetField("isAuthorized", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            authorized.Value = true;
        }

        void Post(string path, string json)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Backend.Prefix + path, json);
            }
        }

        static string Replays(string videos)
        {
            return "{\"refreshHint\": \"2024-01-01T00:00:00Z\", \"replayCategories\": {\"elements\": [{\"name\": \"Channels\", \"videos\": [" + videos + "]}]}}";
        }

        static string Video(string id, string name)
        {
            return "{\"id\": \"" + id + "\", \"name\": \"" + name + "\", \"iconURL\": \"{server}/images/blank.png\", \"keywords\": [{\"type\": \"callsign\", \"name\": \"RSN1\"}], "
                + "\"povs\": [{\"id\": \"" + id + "\", \"videoData\": {\"id\": \"" + id + "\", \"uri\": \"{server}/videos/blank.m3u8?v=" + id + "\", \"format\": \"hls\", \"isLive\": true, \"duration\": 0}}]}";
        }

        [Fact]
        public void TheSpotlightShowsTheBackendsContentsAndTheCollectionPagesThroughThe360Replays()
        {
            Assert.True(Until(() => Titles<SpotlightView>().OrderBy(t => t).SequenceEqual(new[] { "Aurelia/Borealis", "East Rovers/West Athletic", "Hockey Night/", "North United/South City", "Spring Open/Centre Court" })));

            Tab(1).TabToggle.isOn = true;
            Assert.True(Until(() => Titles<CollectionView>().SequenceEqual(Enumerable.Range(1, 8).Select(i => "360/360 replay " + i))));
            Assert.False(PageButton("Previous").interactable);

            PageButton("Next").onClick.Invoke();
            Assert.True(Until(() => Titles<CollectionView>().SequenceEqual(new[] { "360/360 replay 9", "360/360 replay 10" }.Concat(Enumerable.Repeat("/", 6)))));
            Assert.False(PageButton("Next").interactable);
            Assert.True(PageButton("Previous").interactable);

            PageButton("Previous").onClick.Invoke();
            Assert.True(Until(() => Titles<CollectionView>().SequenceEqual(Enumerable.Range(1, 8).Select(i => "360/360 replay " + i))));
        }

        [Fact]
        public void AnEmptyCollectionSaysSoAndOnePageNeedsNoPaging()
        {
            Post("api/v2/replays360", "{\"replayCategories\": {\"elements\": [{\"name\": \"360 replays\", \"videos\": []}]}}");
            Tab(1).TabToggle.isOn = true;
            var noContent = Object.FindObjectOfType<CollectionView>().transform.Find("Root/NoContent").gameObject;
            Assert.True(Until(() => noContent.activeSelf));
            Assert.All(Tiles<CollectionView>(), t => Assert.Equal("", t.titleB.text));

            Post("api/v2/replays360", "{\"replayCategories\": {\"elements\": [{\"name\": \"360 replays\", \"videos\": [" + string.Join(",", Enumerable.Range(1, 8).Select(i => Video("r" + i, "Replay " + i))) + "]}]}}");
            Tab(0).TabToggle.isOn = true;
            Tab(1).TabToggle.isOn = true;
            Assert.True(Until(() => Tiles<CollectionView>().Count(t => t.titleB.text != "") == 8));
            Assert.False(noContent.activeSelf);
            Assert.False(Object.FindObjectOfType<CollectionView>().GetComponentInChildren<PaginationControls>(true).gameObject.activeSelf);
        }

        [Fact]
        public void AFreeContentOpenedFromATileBecomesTheCurrentContent()
        {
            Assert.True(Until(() => Titles<SpotlightView>().Contains("North United/South City")));

            Tile<SpotlightView>("North United").button.onClick.Invoke();

            Assert.True(Until(() => CurrentId == "stadium-1"));
        }

        [Fact]
        public void AContentThatNeedsSignInLoadsStraightWhenTheUserIsAuthorized()
        {
            Assert.True(Until(() => Titles<SpotlightView>().Contains("East Rovers/West Athletic")));
            Authorize();

            Tile<SpotlightView>("East Rovers").button.onClick.Invoke();

            Assert.True(Until(() => CurrentId == "stadium-2"));
            Assert.Equal(WebViewActivity.None, Scene.Resolve<WebViewProvider>().CurrentActivity);
        }

        [Fact]
        public void WithoutAuthorizationTheGateOpensTheSignInAndTheContentDoesNotLoad()
        {
            Assert.True(Until(() => Titles<SpotlightView>().Contains("Hockey Night/")));
            Assert.True(Tile<SpotlightView>("Hockey Night").authLockImage.gameObject.activeSelf);

            Tile<SpotlightView>("Hockey Night").button.onClick.Invoke();

            var webViews = Scene.Resolve<WebViewProvider>();
            Assert.Equal(WebViewActivity.CableAuthentication, webViews.CurrentActivity);
            Assert.NotNull(webViews.CurrentWebView.Value);
            Assert.Contains(Object.FindObjectsOfType<UniWebView>(), view => view.Url.StartsWith("https://www.streamportal.example/register/?device_type=web"));
            EngineLoop.Run(1);
            Assert.NotEqual("rsn-ch1", CurrentId);
        }

        [Fact]
        public void TheZentatiaSourcesNextProgrammingReachesTheRepositoryAndTheSpotlightOnce()
        {
            Assert.True(Until(() => Titles<SpotlightView>().Contains("Hockey Night/")));

            // The next programming: a new channel, and one that airs a game the backend lists too.
            Post("api/v2/theater/replays", Replays(Video("late-ch", "Late Game") + "," + Video("stadium-1", "Final replay")));

            // The source asks again on its timer's next tick, 10 to 20 seconds on.
            EngineLoop.Run(20);
            Assert.True(Until(() => Titles<SpotlightView>().Contains("Late Game/")));
            Assert.Equal(new[] { "Aurelia/Borealis", "East Rovers/West Athletic", "Final replay/", "Late Game/", "Spring Open/Centre Court" }, Titles<SpotlightView>().OrderBy(t => t));
            Assert.Equal("Late Game", Find("late-ch").text_assets.First(a => a.key == "cdi-title-a").text);
            Assert.Null(Find("rsn-ch1"));
        }

        [Fact]
        public void AFailedProgrammingRequestLeavesTheNextTicksAsking()
        {
            Assert.True(Until(() => Titles<SpotlightView>().Contains("Hockey Night/")));
            var asked = Backend.Requests("/api/v2/theater/replays/");

            // The next programming request fails: the replays are gone for a while.
            using (var client = new WebClient())
            {
                client.UploadString(Backend.Prefix + "api/v2/theater/replays", "DELETE", "");
            }
            EngineLoop.Run(20);
            Assert.True(Until(() => Backend.Requests("/api/v2/theater/replays/") > asked));
            EngineLoop.Run(1);

            Post("api/v2/theater/replays", Replays(Video("late-ch", "Late Game")));
            EngineLoop.Run(20);
            Assert.True(Until(() => Titles<SpotlightView>().Contains("Late Game/")));
        }
    }
}
