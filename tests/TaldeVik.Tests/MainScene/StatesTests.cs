using TaldeVik.States;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The project's states that the main scene reads, running from the start.</summary>
    public class StatesTests : MainSceneTest
    {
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
    }
}
