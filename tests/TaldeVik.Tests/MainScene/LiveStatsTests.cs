using System.Linq;
using TaldeVik.States;
using TaldeVik.Tabs.Stats;
using TMPro;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The live stats tab: it starts the stats polling of StatsState, shows what it fetches and stops it when it closes.</summary>
    public class LiveStatsTests : TabTest
    {
        const string StatsVersion = "api/v2/games/olympic-final/stats/version";

        public LiveStatsTests()
        {
            // The final's table shows the live stats tab alone, so the polling is the one this tab starts.
            Post("api/v2/games/olympic-final", "{\"sport_name\": \"soccer\", \"requires_auth\": false, \"game\": {\"name\": \"Aurelia v Borealis\", \"sport\": \"soccer\", \"isLive\": true,"
                + " \"homeTeamID\": \"aur\", \"awayTeamID\": \"bor\", \"teams\": {\"elements\": [{\"teamID\": \"aur\", \"name\": \"Aurelia\", \"abbreviation\": \"AUR\"}, {\"teamID\": \"bor\", \"name\": \"Borealis\", \"abbreviation\": \"BOR\"}]},"
                + " \"statsUrl\": \"" + Server + "/" + StatsVersion + "/\", \"statsRefreshRateSec\": 1,"
                + " \"tableMenuParams\": {\"tabs\": {\"elements\": [{\"id\": \"stats\", \"name\": \"SoccerLiveStatsTabV2\"}]}}}}");
        }


        static void PostVersion(string version, string stats)
        {
            Post(StatsVersion, "{\"version\": \"" + version + "\", \"url\": \"" + Server + "/api/v2/games/olympic-final/stats/" + stats + "/\"}");
        }

        static StatsState Stats
        {
            get { return Scene.Resolve<StatsState>(); }
        }

        static string Shown(SoccerLiveStatsTabV2 tab)
        {
            System.Func<string, string> score = name => Field<Component>(tab, name).GetComponent<TextMeshProUGUI>().text;
            var possession = Field<System.Collections.Generic.List<SoccerLiveStatsItem>>(tab, "statItemList")[0];
            return score("homeTeamScore") + "-" + score("awayTeamScore") + " "
                + Field<TextMeshProUGUI>(possession, "homeTeamStatText").text + "/" + Field<TextMeshProUGUI>(possession, "awayTeamStatText").text;
        }

        /// <summary>Steps frames for the given game time, letting HTTP answers come in.</summary>
        static void Wait(float seconds)
        {
            var end = Time.time + seconds;
            Until(() => Time.time >= end);
        }

        [Fact]
        public void TheStatsTabPollsTheStatsVersionShowsEachNewVersionAndStopsWhenItCloses()
        {
            Open(Final);
            Assert.True(Until(() => Object.FindObjectOfType<SoccerLiveStatsTabV2>() != null));
            var tab = Object.FindObjectOfType<SoccerLiveStatsTabV2>();

            Assert.True(Until(() => Shown(tab) == "1-0 60%/40%"));
            Assert.Equal("AUR", Field<TextMeshProUGUI>(tab, "team1name").text);
            Assert.Equal("BOR", Field<TextMeshProUGUI>(tab, "team2name").text);

            PostVersion("2", "2");
            Assert.True(Until(() => Shown(tab) == "1-1 55%/45%"));
            Assert.Equal("2", Stats.currentVersion);

            Open("stadium-1");
            Assert.True(Until(() => Object.FindObjectOfType<SoccerLiveStatsTabV2>() == null));
            PostVersion("3", "1");
            Wait(3f);

            Assert.Equal("2", Stats.currentVersion);
            Assert.Equal("1", Stats.StatsList.Value.First(s => s.name == "goals" && s.group_id == "bor").value);
        }

        [Fact]
        public void AVersionWhoseStatsFailToDownloadIsFetchedAgainAtTheNextPoll()
        {
            Open(Final);
            Assert.True(Until(() => Stats.currentVersion == "1" && Stats.StatsList.Value != null));

            PostVersion("2", "missing");
            Wait(3f);
            Assert.Equal("1", Stats.currentVersion);

            PostVersion("2", "2");
            Assert.True(Until(() => Stats.currentVersion == "2"));
            Assert.True(Until(() => Shown(Object.FindObjectOfType<SoccerLiveStatsTabV2>()) == "1-1 55%/45%"));
        }

        [Fact]
        public void AnUnchangedVersionFetchesNoStatsAndAReopenedTabPollsAgain()
        {
            Open(Final);
            Assert.True(Until(() => Stats.currentVersion == "1" && Stats.StatsList.Value != null));
            var fetched = Stats.StatsList.Value;

            // The stats document changes under the same version: polling the version fetches nothing new.
            Post("api/v2/games/olympic-final/stats/1", "{\"stats\": [{\"name\": \"goals\", \"group\": \"match\", \"group_id\": \"aur\", \"value\": \"9\"}]}");
            Wait(3f);
            Assert.Same(fetched, Stats.StatsList.Value);

            Open("stadium-1");
            Assert.True(Until(() => Object.FindObjectOfType<SoccerLiveStatsTabV2>() == null));
            PostVersion("2", "2");
            Open(Final);

            Assert.True(Until(() => Stats.currentVersion == "2"));
            Assert.True(Until(() => Shown(Object.FindObjectOfType<SoccerLiveStatsTabV2>()) == "1-1 55%/45%"));
        }
    }
}
