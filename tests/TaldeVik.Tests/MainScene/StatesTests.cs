using System.Linq;
using System.Net;
using Redux;
using TaldeVik.States;
using TaldeVik.States.StatsActions;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The project's states that the main scene reads, running from the start.</summary>
    public class StatesTests : MainSceneTest
    {
        const string VersionPath = "api/v2/games/stadium-2/stats/version";

        static StatsState Stats
        {
            get { return Scene.Resolve<StatsState>(); }
        }

        string StatsUrl
        {
            get { return Backend.Prefix + VersionPath + "/"; }
        }

        /// <summary>Makes the backend answer the path with the document from now on.</summary>
        void Post(string path, string json)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Backend.Prefix + path, json);
            }
        }

        /// <summary>Runs frames for the given seconds of game time (a poll a second) and at least a second of real time, for the answers to come in.</summary>
        static void Polls(float seconds)
        {
            var end = Time.time + seconds;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (Time.time < end || clock.ElapsedMilliseconds < 1000)
            {
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
        }

        static string Value(string name, string group)
        {
            var stats = Stats.StatsList.Value;
            return stats == null ? null : stats.Where(s => s.name == name && s.group == group).Select(s => s.value).FirstOrDefault();
        }

        [Fact]
        public void TheNetworkStateFollowsTheDevicesReachabilityEachFrame()
        {
            var network = Scene.Resolve<NetworkState>();
            Assert.Equal(NetworkReachability.ReachableViaLocalAreaNetwork, network.Reachability.Value);

            Application.internetReachability = NetworkReachability.NotReachable;
            EngineLoop.Step();
            Assert.Equal(NetworkReachability.NotReachable, network.Reachability.Value);

            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            EngineLoop.Step();
            Assert.Equal(NetworkReachability.ReachableViaCarrierDataNetwork, network.Reachability.Value);
        }

        [Fact]
        public void StatsPollingFetchesTheStatsOfEachNewVersionUntilItIsStopped()
        {
            var store = Scene.Resolve<Store>();
            store.Dispatch(new StartPolling(StatsUrl, 1f), Stats);
            Assert.True(Until(() => Value("possession", "home") == "52"));
            Assert.Equal("1", Stats.currentVersion);

            Post(VersionPath, "{\"version\": \"2\", \"url\": \"{server}/api/v2/games/stadium-2/stats/2/\"}");
            Assert.True(Until(() => Value("possession", "home") == "55"));
            Assert.Equal("2", Stats.currentVersion);

            store.Dispatch(new StopPolling(), Stats);
            Post(VersionPath, "{\"version\": \"3\", \"url\": \"{server}/api/v2/games/stadium-2/stats/1/\"}");
            Polls(3);
            Assert.Equal("2", Stats.currentVersion);
            Assert.Equal("55", Value("possession", "home"));
        }

        [Fact]
        public void StatsPollingLeavesTheStatsAloneWhileTheVersionStaysTheSame()
        {
            Scene.Resolve<Store>().Dispatch(new StartPolling(StatsUrl, 1f), Stats);
            Assert.True(Until(() => Value("possession", "home") == "52"));
            var fetched = Stats.StatsList.Value;

            Post("api/v2/games/stadium-2/stats/1", "{\"stats\": [{\"name\": \"possession\", \"group\": \"home\", \"group_id\": \"eas\", \"value\": \"60\"}]}");
            Polls(3);

            Assert.Same(fetched, Stats.StatsList.Value);
        }
    }
}
