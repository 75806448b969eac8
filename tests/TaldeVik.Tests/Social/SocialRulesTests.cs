using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using TaldeVik.Multiplayer;
using TaldeVik.Social;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

namespace TaldeVik.Tests.Social
{
    public class SocialRulesTests : SocialTest
    {
        [Fact]
        public void ACancelledOrRefusedSignInOpensNoSession()
        {
            // The person closes Facebook's dialog.
            PanelButton("Connect/ConnectButton").onClick.Invoke();
            EngineLoop.Run(2);
            Assert.Null(MultiplayerWebRequestManager.socialLoginToken);
            Assert.True(PanelButton("Connect/ConnectButton").gameObject.activeSelf);
            Assert.Null(BarText);

            // Facebook signs in someone the backend does not know: the backend refuses the session.
            FacebookAccounts.SignInAccount = new FacebookAccount { Id = "9999" };
            PanelButton("Connect/ConnectButton").onClick.Invoke();
            Assert.True(Until(() => BarText != null));
            Assert.Null(MultiplayerWebRequestManager.socialLoginToken);
            Assert.True(PanelButton("Connect/ConnectButton").gameObject.activeSelf);
            Assert.True(Panel.transform.Find("Connect").gameObject.activeSelf);
        }

        [Fact]
        public void PeerMessagesCarryTheChatSenderAndTheirJsonBodyAndOwnMessagesAreDropped()
        {
            SignIn();
            var ben = Connect("2", "1002");
            var p2p = Scene.Resolve<IP2PClient>();
            var received = new List<P2PMessage>();
            p2p.OnPrivateMessage().Subscribe(received.Add);
            EngineLoop.Run(2);

            p2p.SendPrivateMessage("2", "FR", new FriendRequest { responseURL = "u", fromUserId = "1", toUserId = "2" });
            p2p.SendPrivateMessage("2", "FRC");
            Assert.True(Until(() => ben.Last("FRC") != null));
            Assert.Equal("", ben.Last("FRC").body);
            Assert.Equal("u", JsonUtility.FromJson<FriendRequest>(ben.Last("FR").body).responseURL);
            EngineLoop.Run(2);
            Assert.Empty(received);

            // An envelope naming someone else as its sender still comes from Ben.
            ben.Send("1", "FRC", null);
            Assert.True(Until(() => received.Count == 1));
            Assert.Equal("2", received[0].fromUserId);
            Assert.Equal("FRC", received[0].header);
        }

        [Fact]
        public void APeersCancelOrUnfriendAndAnOwnCancelMakeStrangers()
        {
            SignIn();
            var cleo = Connect("3", "1003");
            var dan = Connect("4", "1004");
            EngineLoop.Run(2);

            // Cleo unfriends Ana, Dan withdraws his request.
            cleo.Send("1", "FRU");
            dan.Send("1", "FRC");
            Assert.True(Until(() => RelationshipOf("3") == Relationship.Stranger && RelationshipOf("4") == Relationship.Stranger));
            Assert.Null(Users.GetFriendIds().FirstOrDefault());

            // Ana asks Ben and takes it back from his row: Ben hears the cancel.
            var ben = Connect("2", "1002");
            MeetInRoom("2", "Ben B.");
            Social.SendFriendRequest("2");
            Assert.True(Until(() => Shows("2", "cancelFriendRequestButton")));
            Click("2", "cancelFriendRequestButton");
            Assert.True(Until(() => ben.Last("FRC") != null));
            Assert.Equal(Relationship.Stranger, RelationshipOf("2"));
            Assert.Equal(0, (int)ben.Rest("GET", Backend.Prefix + "api/v2/friend-requests/")["count"]);
            Assert.True(Social.CanSendFriendRequest("2"));
        }

        [Fact]
        public void RequestsCrossingEachOtherAreAcceptedAtOnce()
        {
            SignIn();
            var ben = Connect("2", "1002");
            MeetInRoom("2", "Ben B.");
            Social.SendFriendRequest("2");
            Assert.True(Until(() => ben.Last("FR") != null));

            var sent = ben.Rest("POST", Backend.Prefix + "api/v2/users/1/friend-requests/", "user-id=2", "application/x-www-form-urlencoded");
            ben.Send("1", "FR", new FriendRequest { responseURL = (string)sent["url"], fromUserId = "2", toUserId = "1" });

            Assert.True(Until(() => ben.Last("FRR") != null));
            Assert.Equal("accepted", JsonUtility.FromJson<FriendRequestResponse>(ben.Last("FRR").body).status);
            Assert.Equal(1, (int)ben.Rest("GET", Backend.Prefix + "api/v2/friends/")["count"]);
        }

        [Fact]
        public void ShareOpensThePlatformsShareFlowWithTheInviteLink()
        {
            // On a phone (Cardboard / magic window) the share sheet.
            Assert.IsType<OpenShareSheetStrategy>(Scene.Resolve<IShareFlowStrategy>());
            var link = Social.GetInviteURL();
            Assert.StartsWith("http://127.0.0.1:5080/share/invite", link);
            Assert.Contains("link_type=game", link);
            Scene.Resolve<IShareFlowStrategy>().Execute("Watch with me", link);
            Assert.Equal(link, NPBinding.Sharing.LastShown.URL);
            Assert.Equal("Watch with me", NPBinding.Sharing.LastShown.Text);

            // In the headset, Facebook's share page in the web view (its host mapped to the backend stand-in);
            // posting goes on to the app's interstitial page, whose redirect to the app's scheme closes the view.
            var web = Scene.Instantiate<OpenSharePageInWebViewStrategy>();
            web.Execute("Watch with me", link);
            var provider = Scene.Resolve<WebViewProvider>();
            var page = ((Component)provider.CurrentWebView.Value).GetComponentInChildren<UniWebView>(true);
            Assert.Contains("href=" + WWW.EscapeURL(link), page.Url);
            Assert.Contains("redirect_uri=" + WWW.EscapeURL(Backend.Prefix + "share/interstitial.html"), page.Url);
            Assert.True(provider.CurrentWebView.Value.IsActive.Value);
            Assert.True(Until(() => page.Links.Count == 1));
            Assert.StartsWith(Backend.Prefix + "share/interstitial.html?redirect_url=", page.Links[0]);
            page.Navigate(page.Links[0]);
            Assert.True(Until(() => provider.CurrentWebView.Value == null || !provider.CurrentWebView.Value.IsActive.Value));
        }
    }
}
