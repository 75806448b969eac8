using System.Linq;
using System.Net;
using RenderHeads.Media.AVProVideo;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.HighlightCenter;
using TaldeVik.Host;
using TaldeVik.Security;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    /// <summary>
    /// The highlight center of a content that names its feeds (the backend's "tennis-1", a tournament
    /// center whose POV has a venue and no video): made by the HighlightCenterInitializer of the tennis
    /// venue's UI rig once the content has loaded, it lists the categories, then a category's clips page
    /// by page, and plays them on the scene's MediaPlayer.
    /// </summary>
    public class HighlightCenterTests : MainSceneTest
    {
        /// <summary>The backend's clip videos are "{server}/videos/blank.m3u8?clip={angle id}".</summary>
        const string Clip = "/videos/blank.m3u8?clip=";

        static MediaPlayer Player
        {
            get { return Scene.Resolve<MediaPlayer>(); }
        }

        static string Playing
        {
            get
            {
                var path = Player.VideoPath;
                var at = path == null ? -1 : path.IndexOf(Clip);
                return at < 0 ? null : path.Substring(at + Clip.Length);
            }
        }

        static T[] Rows<T>() where T : Component
        {
            var list = Object.FindObjectOfType<HighlightCenterList>();
            return list == null ? new T[0] : list.GetComponent<ScrollRect>().content.GetComponentsInChildren<T>();
        }

        static string Text(Component row, string child)
        {
            return row.transform.Find(child).GetComponent<TextMeshProUGUI>().text;
        }

        static string[] Categories()
        {
            return Rows<HighlightCenterCatagoryItem>().Select(r => Text(r, "Name")).ToArray();
        }

        static string[] ClipTitles()
        {
            return Rows<HighlightCenterClipItem>().Select(r => Text(r, "Title")).ToArray();
        }

        /// <summary>Clicks the row showing the text (a row shows its data from its first frame on).</summary>
        static void Pick<T>(string child, string text) where T : Component
        {
            Assert.True(Until(() => Rows<T>().Any(r => Text(r, child) == text)));
            Rows<T>().First(r => Text(r, child) == text).GetComponent<Button>().onClick.Invoke();
        }

        static string Header
        {
            get { return Object.FindObjectOfType<HighlightCenterHamburger>().transform.Find("Title").GetComponent<TextMeshProUGUI>().text; }
        }

        /// <summary>The header's button: from the categories it opens the current category's clips, from the clips the categories.</summary>
        static Button HeaderButton
        {
            get { return Object.FindObjectOfType<HighlightCenterHamburger>().transform.Find("Button").GetComponent<Button>(); }
        }

        /// <summary>The rows a list keeps around its view (its recycler's culling rectangle, two views long).</summary>
        static readonly int RowsAround = (int)(2 * SceneTable.ScrollViewLength / SceneTable.ScrollRowLength);

        /// <summary>Scrolls the clip list down until its last clip shows.</summary>
        static bool ScrollToTheEnd()
        {
            var list = Object.FindObjectOfType<HighlightCenterList>().GetComponent<ScrollRect>();
            return Until(() =>
            {
                list.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0f, -20f) });
                return ClipTitles().LastOrDefault() == PointsTitles.Last();
            });
        }

        /// <summary>The titles of category "Best points": 24 clips, two pages of 20 (the content's clips feed asks for pages of 20).</summary>
        static readonly string[] PointsTitles = new[] { "Match point, Berg v Pike", "Pike saves three break points", "Centre Court from the net" }
            .Concat(Enumerable.Range(1, 21).Select(i => "Rally of the day " + i)).ToArray();

        [Fact]
        public void TheCenterListsTheCategoriesAndAPickedCategoryShowsAndPlaysItsOwnClips()
        {
            Open("tennis-1");
            Assert.True(Until(() => Categories().SequenceEqual(new[] { "Best points", "Interviews" })));
            var selected = Rows<HighlightCenterCatagoryItem>().Select(r => r.transform.Find("Selected").gameObject.activeSelf);
            Assert.Equal(new[] { true, false }, selected);

            Pick<HighlightCenterCatagoryItem>("Name", "Interviews");

            Assert.True(Until(() => ClipTitles().SequenceEqual(new[] { "Berg after the final", "Pike on his season" })));
            Assert.Equal("Interviews", Header);
            Assert.True(Until(() => Playing == "i1-tv"));
        }

        [Fact]
        public void TheClipListLoadsTheNextPageAndShowsItsClipsAsTheListScrolls()
        {
            Open("tennis-1");
            Assert.True(Until(() => Categories().Length == 2));
            HeaderButton.onClick.Invoke();
            Assert.True(Until(() => ClipTitles().SequenceEqual(PointsTitles.Take(RowsAround))));

            Assert.True(ScrollToTheEnd());
            Assert.Equal(PointsTitles.Skip(PointsTitles.Length - ClipTitles().Length), ClipTitles());
        }

        [Fact]
        public void TheFirstTvClipPlaysAtOnceAndAPickedClipOrCameraPlaysInItsPlace()
        {
            Open("tennis-1");
            Assert.True(Until(() => Playing == "p1-tv"));
            var field = Object.FindObjectOfType<HighlightCenterField>();
            Assert.True(Until(() => field.GetComponentsInChildren<HighlightCenterCameraIcon>().Length == 2));
            Assert.True(field.gameObject.activeSelf);
            var screens = Object.FindObjectOfType<HighlightCenterMediaPlayer>().transform;
            Assert.True(screens.Find("Screen2D").gameObject.activeSelf);

            field.GetComponentsInChildren<HighlightCenterCameraIcon>()[1].GetComponent<Button>().onClick.Invoke();
            Assert.True(Until(() => Playing == "p1-net"));
            Assert.True(screens.Find("Screen180").gameObject.activeSelf);
            Assert.False(screens.Find("Screen2D").gameObject.activeSelf);

            HeaderButton.onClick.Invoke();
            Assert.True(Until(() => ClipTitles().Length > 2));
            Pick<HighlightCenterClipItem>("Title", "Pike saves three break points");
            Assert.True(Until(() => Playing == "p2-tv"));
            Assert.False(field.gameObject.activeSelf);
        }

        [Fact]
        public void WhenTheGameNeedsSignInTheClipWaitsForTheSignInAndThenPlays()
        {
            var game = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data/api/v2/games/tennis-1.json"));
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Backend.Prefix + "api/v2/games/tennis-1", game.Replace("\"requires_auth\": false", "\"requires_auth\": true"));
            }

            Open("tennis-1");
            Assert.True(Until(() => Categories().Length == 2));
            EngineLoop.Run(1);
            Assert.Null(Playing);
            Assert.Equal(WebViewActivity.CableAuthentication, Scene.Resolve<WebViewProvider>().CurrentActivity);

            ((ReactiveProperty<bool>)Scene.Resolve<IAuthenticationService>().IsAuthenticated).Value = true;

            Assert.True(Until(() => Playing == "p1-tv"));
        }

        [Fact]
        public void AFinishedClipShowsTheCountdownAndThenTheNextClipPlays()
        {
            Open("tennis-1");
            Assert.True(Until(() => Playing == "p1-tv"));
            var queued = Object.FindObjectOfType<HighlightCenterMediaPlayer>().transform.Find("QueuedScreen").gameObject;
            EngineLoop.Run(1);

            Player.Events.Invoke(Player, MediaPlayerEvent.EventType.FinishedPlaying, default(ErrorCode));
            EngineLoop.Step();
            Assert.True(queued.activeSelf);
            Assert.Equal("p1-tv", Playing);
            Assert.True(Until(() => Services.ServicesTests.AmazonEvents().Any(e => e.EventType == "VODStopped")));
            Assert.InRange(Services.ServicesTests.AmazonEvents().Last(e => e.EventType == "VODStopped").Metrics["VideoSeconds"], 1, 10);

            EngineLoop.Run(SceneTable.HighlightCenterQueueWaitTime + 0.5f);
            Assert.True(Until(() => Playing == "p2-tv"));
            Assert.False(queued.activeSelf);
        }

        [Fact]
        public void GoingBackToACategoryLoadsItsClipsAfreshWithoutRepeats()
        {
            Open("tennis-1");
            Assert.True(Until(() => Categories().Length == 2));
            HeaderButton.onClick.Invoke();
            Assert.True(Until(() => ClipTitles().SequenceEqual(PointsTitles.Take(RowsAround))));
            Assert.True(ScrollToTheEnd());

            HeaderButton.onClick.Invoke();
            Assert.True(Until(() => Categories().Length == 2));
            Pick<HighlightCenterCatagoryItem>("Name", "Interviews");
            Assert.True(Until(() => ClipTitles().SequenceEqual(new[] { "Berg after the final", "Pike on his season" })));

            HeaderButton.onClick.Invoke();
            Assert.True(Until(() => Categories().Length == 2));
            Pick<HighlightCenterCatagoryItem>("Name", "Best points");
            Assert.True(Until(() => Playing == "p1-tv" && ClipTitles().FirstOrDefault() == PointsTitles[0]));
            Assert.True(ScrollToTheEnd());
            Assert.Equal(PointsTitles.Skip(PointsTitles.Length - ClipTitles().Length), ClipTitles());
        }

        [Fact]
        public void ACategoryWhoseClipsFailToLoadLeavesTheNextPickedCategoryLoadingItsClips()
        {
            // The clips feed answers 404 for a category it does not know; a category picked afterwards still loads its clips.
            Open("tennis-1");
            Assert.True(Until(() => Categories().Length == 2 && Playing == "p1-tv"));
            var state = (TaldeVik.HighlightCenter.State.HighlightCenterState)typeof(HighlightCenterList)
                .GetField("highlightCenterState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Object.FindObjectOfType<HighlightCenterList>());
            state.SetCategory(new Category { id = "unknown", name = "Unknown" });
            Assert.True(Until(() => !state.Loading.Value));

            Pick<HighlightCenterCatagoryItem>("Name", "Interviews");
            Assert.True(Until(() => ClipTitles().SequenceEqual(new[] { "Berg after the final", "Pike on his season" })));
        }
    }
}
