using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.Social
{
    public class ChatResumeTests : SocialTest
    {
        [Fact]
        public void AnAppResumedWhileStillConnectedKeepsItsChatConnection()
        {
            SignIn();
            var cleo = Connect("3", "1003");
            EngineLoop.Run(2);

            // The app goes to the background and comes back, still connected: a join request Ana sends at once
            // reaches Cleo (a new connection would drop it while connecting).
            EngineLoop.Pause(true);
            EngineLoop.Pause(false);
            Social.JoinUser("3");

            Assert.True(Until(() => cleo.Last("JR") != null));
        }
    }
}
