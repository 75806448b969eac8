using System;
using System.Linq;
using TaldeVik.Parse.Server;
using TaldeVik.Tests.MainScene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Services
{
    /// <summary>
    /// The tune-in alert (ParseManager in scene "Taldevik", ParseClient on the ProjectContext) against the
    /// Parse-style stand-in, which the settings' ParseServerPath names (127.0.0.1:5082/parse/).
    /// </summary>
    public class ParseTests : MainSceneTest
    {
        ParseServer parse = new ParseServer();

        public ParseTests()
        {
            parse.Start(ParseServer.DefaultPrefix);
            OneSignal.SetSubscription(false);
        }

        public override void Dispose()
        {
            base.Dispose();
            parse.Dispose();
            OneSignal.SetSubscription(true);
        }

        static GameObject Alert
        {
            get { return GameObject.Find("ZentatiaScreenNotification").GetComponentsInChildren<Transform>(true).First(t => t.name == "Dialog").gameObject; }
        }

        static string Text(string name)
        {
            return Alert.GetComponentsInChildren<Text>(true).First(t => t.name == name || t.transform.parent.name == name).text;
        }

        static void Click(string name)
        {
            Alert.GetComponentsInChildren<Button>(true).First(b => b.name == name).onClick.Invoke();
        }

        /// <summary>Steps frames for the given wall time; false as soon as the condition holds.</summary>
        static bool Never(Func<bool> condition, int milliseconds = 1500)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                if (condition()) return false;
                EngineLoop.Step();
                System.Threading.Thread.Sleep(1);
            }
            return !condition();
        }

        [Fact]
        public void WatchingATeamsChannelOffersTheAlertAndKeepMeUpdatedSubscribesTheInstallation()
        {
            Open("rsn-ch1");
            // The channel's team is not subscribed yet (the installation is made for the check): the alert
            // comes with the team's name from its image collection on the backend.
            Assert.True(Until(() => Alert.activeSelf && Text("Title") == "Want to hear about Harbor Hawks?"));
            Assert.Equal("Sign up for alerts about new games.", Text("Body"));
            Assert.Equal("Keep me updated", Text("Accept"));
            Assert.Equal("No, Thanks", Text("Reject"));
            var installation = parse.Objects("_Installation").Single();
            Assert.Equal("com.taldevik.vr", (string)installation["appIdentifier"]);
            Assert.Equal("tablet", (string)installation["formFactor"]);
            Assert.StartsWith("anonymous-install-", (string)installation["installationId"]);
            Assert.Empty(installation["subscriptions"]);

            Click("Accept");
            Assert.False(Alert.activeSelf);
            Assert.True(OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userSubscriptionSetting);
            // An anonymous user is signed up, then the team's subscription and the programming's callsigns are put.
            Assert.True(Until(() => parse.Objects("_Installation").Single()["callSigns"]?.Values<string>().Contains("RSN1") == true));
            installation = parse.Objects("_Installation").Single();
            var subscription = installation["subscriptions"].Single();
            Assert.Equal("hockey/nhl/teams/12", (string)subscription["entity"]);
            Assert.Equal("live_stream_start", (string)subscription["notificationType"]);
            Assert.Equal("fsgodata", (string)subscription["provider"]);
            var user = parse.Objects("_User").Single();
            Assert.StartsWith("anonymous-", (string)user["username"]);
            Assert.Equal((string)user["objectId"], PlayerPrefs.GetString("ParseUserObjectId"));
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("ParseSessionToken")));

            // Watching the channel again: its team is subscribed, no alert.
            Open("stadium-1");
            Open("rsn-ch1");
            Assert.True(Never(() => Alert.activeSelf));
        }

        [Fact]
        public void NoThanksSubscribesNothingAndTheAlertComesAgain()
        {
            Open("rsn-ch1");
            Assert.True(Until(() => Alert.activeSelf && Text("Title") == "Want to hear about Harbor Hawks?"));
            Click("Reject");
            Assert.False(Alert.activeSelf);
            Assert.True(Never(() => parse.Objects("_User").Any(), 500));
            Assert.Empty(parse.Objects("_Installation").Single()["subscriptions"]);
            Assert.False(OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userSubscriptionSetting);

            Open("stadium-1");
            Open("rsn-ch1");
            Assert.True(Until(() => Alert.activeSelf && Text("Title") == "Want to hear about Harbor Hawks?"));
            Assert.Single(parse.Objects("_Installation"));
        }

        [Fact]
        public void AServerOfAnotherApplicationRefusesAndNoAlertIsShown()
        {
            parse.Dispose();
            parse = new ParseServer("another-app");
            parse.Start(ParseServer.DefaultPrefix);
            Open("rsn-ch1");
            Assert.True(Until(() => parse.Requests > 0));
            Assert.True(Never(() => Alert.activeSelf));
            Assert.Empty(parse.Objects("_Installation"));
            Assert.Equal("", PlayerPrefs.GetString("ParseInstallationCache"));
        }
    }
}
