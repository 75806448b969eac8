using System.Linq;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Moments;
using TaldeVik.Tabs.Info;
using TaldeVik.Tabs.MedalsTab;
using TaldeVik.Tabs.ProgramTab;
using TaldeVik.Tabs.ResultsTab;
using TaldeVik.ValviviaPlayerIndex;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The main scene with a content opened: its table menu makes the tabs its game data names.</summary>
    public abstract class TabTest : MainSceneTest
    {
        /// <summary>The content whose game names every tab of the Tabs part (the olympic football final).</summary>
        protected const string Final = "olympic-final";

        protected static EnvironmentProvider Environment
        {
            get { return Scene.Resolve<EnvironmentProvider>(); }
        }

        /// <summary>The active components of a kind under the tab, in the order of the hierarchy.</summary>
        protected static T[] Shown<T>(Component tab) where T : Component
        {
            return tab.GetComponentsInChildren<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
        }

        /// <summary>The backend stand-in's base URL.</summary>
        protected static string Server
        {
            get { return TaldeVik.Backend.BackendServer.DefaultPrefix.TrimEnd('/'); }
        }

        /// <summary>Posts a document to the backend, which serves it at that path from then on.</summary>
        protected static void Post(string path, string json)
        {
            using (var client = new System.Net.WebClient())
            {
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Server + "/" + path, "POST", json);
            }
        }

        protected static T Field<T>(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, name);
        }
    }

    /// <summary>The tabs of a content's table menu: the olympic programme, results and medals, the match info, the players' index and the highlights.</summary>
    public class TabsTests : TabTest
    {
        [Fact]
        public void TheProgramTabListsTheDaysAndPagesThroughTheEventsOfThePickedDay()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<ProgramTab>() != null));
            var tab = Object.FindObjectOfType<ProgramTab>();
            System.Func<string[]> events = () => Shown<ProgramTabEventItem>(tab).Select(e => e.eventName.text + " " + e.startTime.text).ToArray();

            // Four events a page: the day's second page comes in when the list shows the end of the first.
            Assert.True(Until(() => events().Length == 6));
            Assert.Equal(new[] { "Women's bronze medal match 9:30 AM", "Women's final 12:00 PM", "Men's bronze medal match 3:00 PM", "Men's final 6:45 PM",
                                 "Medal ceremony 9:00 PM", "Closing parade 10:15 PM" }, events());
            var days = Shown<ProgramTabDateItem>(tab);
            Assert.Equal(new[] { "09 Aug", "10 Aug" }, days.Select(d => Field<TextMeshProUGUI>(d, "Date").text).ToArray());
            Assert.False(Field<GameObject>(tab, "emptyContainer").activeSelf);

            days[1].GetComponent<Button>().onClick.Invoke();

            Assert.True(Until(() => events().SequenceEqual(new[] { "Team reception 11:00 AM" })));
            Assert.True(Field<GameObject>(days[1], "highlight").activeSelf);
            Assert.False(Field<GameObject>(days[0], "highlight").activeSelf);
        }

        [Fact]
        public void TheResultsTabPagesThroughTheFinishedEventsAndShowsAPickedEventsResults()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<TaldeVik.Tabs.ResultsTab.Results>() != null));
            var tab = Object.FindObjectOfType<TaldeVik.Tabs.ResultsTab.Results>();
            System.Func<string[]> categories = () => Shown<ResultElementItem>(tab)
                .Select(r => Field<TextMeshProUGUI>(r, "nameText").text + " | " + Field<TextMeshProUGUI>(r, "nameText2").text).ToArray();

            // Four events a page: the second page comes in when the list shows the end of the first; an odd last event shows alone.
            Assert.True(Until(() => categories().Length == 4));
            Assert.Equal(new[] { "Women's group A | Women's group B", "Men's group A | Men's group B", "Skills challenge | Penalty contest", "Keepers' relay | " }, categories());
            Assert.Equal(new[] { true, true, true, false }, Shown<ResultElementItem>(tab).Select(r => Field<Button>(r, "rightClick").gameObject.activeSelf));
            Assert.False(Field<GameObject>(tab, "animatorContainer").activeSelf);

            Field<Button>(Shown<ResultElementItem>(tab)[0], "leftClick").onClick.Invoke();

            var controller = tab.GetComponentInChildren<ResultInfoController>(true);
            System.Func<string[]> results = () => Shown<ResultInfoElementItem>(tab)
                .Select(r => Field<TextMeshProUGUI>(r, "rank").text + " " + Field<TextMeshProUGUI>(r, "countryName").text + " " + Field<TextMeshProUGUI>(r, "time").text).ToArray();
            Assert.True(Until(() => results().Length == 4));
            Assert.Equal(new[] { "1 Aurelia 7", "2 Borealis 6", "3 Caldera 3", "- Dunmore 0" }, results());
            Assert.Equal("Women's group A", Field<TextMeshProUGUI>(controller, "buttonText").text);
            Assert.Equal("Points", Field<TextMeshProUGUI>(controller, "value").text);
            Assert.Empty(categories());

            Field<Button>(controller, "goBack").onClick.Invoke();

            Assert.Equal(4, categories().Length);
            Assert.Empty(results());
        }

        [Fact]
        public void AResultsPageThatFailsToLoadClearsTheLoaderAndAnotherEventsResultsStillLoad()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<TaldeVik.Tabs.ResultsTab.Results>() != null));
            var tab = Object.FindObjectOfType<TaldeVik.Tabs.ResultsTab.Results>();
            Assert.True(Until(() => Shown<ResultElementItem>(tab).Length == 4));

            // "Women's group B" has no results page on the backend: the loader shows, then goes.
            var controller = tab.GetComponentInChildren<ResultInfoController>(true);
            var loading = new System.Collections.Generic.List<bool>();
            Field<ResultState>(controller, "resultstate").Loading.Subscribe(loading.Add);
            Field<Button>(Shown<ResultElementItem>(tab)[0], "rightClick").onClick.Invoke();
            Assert.True(Until(() => loading.Contains(true) && !loading.Last()));
            Assert.False(Field<GameObject>(controller, "animatorContainer").activeSelf);

            Field<Button>(controller, "goBack").onClick.Invoke();
            Field<Button>(Shown<ResultElementItem>(tab)[0], "leftClick").onClick.Invoke();
            Assert.True(Until(() => Shown<ResultInfoElementItem>(tab).Length == 4));
            Assert.Equal("1", Field<TextMeshProUGUI>(Shown<ResultInfoElementItem>(tab)[0], "rank").text);
        }

        [Fact]
        public void TheMedalsTabShowsTheCompetitionsMedalTable()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<MedalsTab>() != null));
            var tab = Object.FindObjectOfType<MedalsTab>();
            System.Func<string[]> rows = () => Shown<MedalsTabListElement>(tab)
                .Select(r => string.Join(" ", r.rankText.text, r.countryText.text, r.goldText.text, r.silverText.text, r.bronzeText.text, r.totalText.text)).ToArray();

            Assert.True(Until(() => rows().Length == 3));
            Assert.Equal(new[] { "1 Aurelia 3 1 0 4", "2 Borealis 2 2 1 5", "3 Caldera 0 1 3 4" }, rows());
            Assert.False(Field<GameObject>(tab, "noDataText").activeSelf);
            Assert.False(Field<GameObject>(tab, "loader").activeSelf);
        }

        [Fact]
        public void TheInfoTabShowsTheMatchAndItsLiveScore()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<SoccerInfoTab>() != null));
            var tab = Object.FindObjectOfType<SoccerInfoTab>();
            System.Func<string, string> text = name => Field<Text>(tab, name).text;
            System.Func<string, string> score = name => Field<Component>(tab, name).GetComponent<TextMeshProUGUI>().text;

            Assert.True(Until(() => text("homeTeamNameText") == "AURELIA"));
            Assert.Equal("BOREALIS", text("awayTeamNameText"));
            Assert.Equal("Olympic Football Final", text("leagueNameText"));
            Assert.Equal("Harbour Stadium", text("venueNameText"));
            Assert.Equal("Ines Moreau", text("refereeNameText"));
            var home = Field<SoccerInfoTab.TeamDisplay>(tab, "team1Display");
            Assert.EndsWith("flag=aur", Field<string>(home.upImage, "pathOrUrl"));

            Assert.True(Until(() => score("homeTeamScore") == "1" && score("awayTeamScore") == "0"));
        }

        [Fact]
        public void ThePlayerIndexRanksThePlayersAndTotalsEachTeam()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<ValviviaPlayerIndexTab>() != null));
            var view = Object.FindObjectOfType<ValviviaMatchView>();
            System.Func<string[]> players = () => Shown<PlayerInfoView>(view)
                .Select(p => Field<Text>(p, "_playerName").text + " " + Field<Text>(p, "_number").text + " " + Field<Text>(p, "_powerIndex").text).ToArray();

            Assert.True(Until(() => players().Length == 3));
            // Highest index first; Cleo and Dina tie on 30, so they stand by first name.
            Assert.Equal(new[] { "Ana Reis #9 40", "Cleo Varga #11 30", "Dina Holt #4 30" }, players());
            Assert.Equal("Aurelia", Field<Text>(view, "_homeText").text);
            Assert.Equal("Borealis", Field<Text>(view, "_awayText").text);
            Assert.Equal("65", Field<Text>(view, "_homeScore").text);
            Assert.Equal("60", Field<Text>(view, "_awayScore").text);
        }

        [Fact]
        public void APlayerWithoutLiveDataInTheSnapshotCountsAsZero()
        {
            // Bea (home, id 11) has no live data in the first snapshot.
            var index = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data/api/v2/games/olympic-final/player-index.json"));
            Post("api/v2/games/olympic-final/player-index", index.Replace("\"11\": {\"index\": {\"total\": 25}}, ", ""));
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<ValviviaPlayerIndexTab>() != null));
            var view = Object.FindObjectOfType<ValviviaMatchView>();

            Assert.True(Until(() => Shown<PlayerInfoView>(view).Length == 3));
            Assert.Equal(new[] { "Ana Reis", "Cleo Varga", "Dina Holt" }, Shown<PlayerInfoView>(view).Select(p => Field<Text>(p, "_playerName").text).ToArray());
            Assert.Equal("40", Field<Text>(view, "_homeScore").text);
            Assert.Equal("60", Field<Text>(view, "_awayScore").text);
        }

        [Fact]
        public void TheHighlightsTabListsTheMomentsAndPlayingOneLoadsItsPov()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<MomentsTab>() != null));
            var tab = Object.FindObjectOfType<MomentsTab>();
            System.Func<MomentView[]> moments = () => Shown<MomentView>(tab);

            Assert.True(Until(() => moments().Length == 2));
            Assert.Equal(new[] { "Opening goal 12'", "Equaliser 58'" },
                moments().Select(m => Field<Text>(m, "title").text + " " + Field<Text>(m, "gametimeText").text).ToArray());
            Assert.True(Field<GameObject>(moments()[0], "outline").activeSelf);
            Assert.Equal("of-cam1", Environment.CurrentContentVideo.Value.VideoId);

            Field<Button>(moments()[1], "gazePlayButton").onClick.Invoke();

            Assert.Equal("of-goal2", Environment.CurrentContentVideo.Value.VideoId);
            Assert.Equal("Equaliser", VideoManager.Instance.playingMoment.Value.moment.title);
        }

        [Fact]
        public void APagedSourceFollowsEachPagesNextUrlGivesNoPageAtTheEndAndStartsOverAtANewAddress()
        {
            var source = new ProgramTabEventJsonDataSource();
            ProgramTabEventList page = null;
            System.Func<System.IObservable<ProgramTabEventList>, ProgramTabEventList> load = pages =>
            {
                page = null;
                var done = false;
                pages.Subscribe(p => { page = p; done = true; });
                Assert.True(Until(() => done));
                return page;
            };

            var first = load(source.LoadPage(Server + "/api/v2/olympics/schedule/day-1/?page_size=4"));
            Assert.Equal(4, first.results.Length);
            Assert.EndsWith("page=2", first.NextURL);

            var second = load(source.LoadNextPage());
            Assert.Equal(new[] { "Medal ceremony", "Closing parade" }, second.results.Select(e => e.name).ToArray());
            Assert.Null(second.NextURL);

            Assert.Null(load(source.LoadNextPage()));

            var other = load(source.LoadPage(Server + "/api/v2/olympics/schedule/day-2/?page_size=4"));
            Assert.Equal("Team reception", other.results.Single().name);
        }

        [Fact]
        public void EachFeedParsesIntoItsModelWithTheParserItsReaderUses()
        {
            System.Func<string, string> file = path => System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", path));

            // Fetched through FetchUtils (Json.NET).
            var competition = Newtonsoft.Json.JsonConvert.DeserializeObject<ProgramTabData>(file("api/v2/olympics/competition.json"));
            Assert.Equal(new[] { "2024-08-09", "2024-08-10" }, competition.schedule.Select(d => d.date).ToArray());
            Assert.EndsWith("/olympics/medals/", competition.medal_summary_url);
            var medals = Newtonsoft.Json.JsonConvert.DeserializeObject<MedalsTab.MedalsTabJson>(file("api/v2/olympics/medals.json"));
            Assert.Equal("5", medals.medals[1].total);
            var room = Newtonsoft.Json.JsonConvert.DeserializeObject<ElementData>(file("api/v2/games/olympic-final/data-room.json"));
            Assert.Equal("Borealis", room.results[1].teams[0].name);
            var match = Newtonsoft.Json.JsonConvert.DeserializeObject<EsportsMatchData>(file("api/v2/games/olympic-final/data-room/match-1.json"));
            Assert.Equal(-2, match.teams[1].winStreak);

            // Read with JsonUtility (the paged lists, the stats and the moments): a count given as a number is kept as text.
            var events = JsonUtility.FromJson<ProgramTabEventList>(file("api/v2/olympics/schedule/day-1.json"));
            Assert.Equal("6", events.count);
            var results = JsonUtility.FromJson<ResultsInfoJson>(file("api/v2/olympics/results/skills.json"));
            Assert.Equal("Cleo Varga", results.results[0].athletes.Single().name);
            var stats = JsonUtility.FromJson<TaldeVik.Stats.StatsList>(file("api/v2/games/olympic-final/stats/1.json"));
            Assert.Equal("60", stats.stats.First(st => st.name == "possession" && st.group_id == "aur").value);
            var moments = JsonUtility.FromJson<MomentsSet>(file("api/v2/games/olympic-final/highlights.json"));
            Assert.Equal("of-goal2", moments.moments[1].povs.Single().videoDataList.Single().id);

            // Parsed on a thread by DeserializeJob (Json.NET): the players are keyed by number.
            var job = new DeserializeJob<ValviviaData>(file("api/v2/games/olympic-final/player-index.json"));
            Assert.True(Until(() => job.IsDone));
            Assert.Equal("Holt", job.output.match.players[21].lastname);
            Assert.Equal(25, job.output.match.snapshots[0].players[11].index.total);
        }
    }
}
