using System;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using Facebook.Unity;
using TaldeVik.Multiplayer;
using TaldeVik.Social;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Social
{
    public class SocialJobsTests : SocialTest
    {
        [Fact]
        public void FacebookSignInOpensTheBackendSessionAndTheFriendsListAndLogoutClosesThem()
        {
            Assert.True(Panel.transform.Find("Connect").gameObject.activeSelf);
            Assert.False(Panel.transform.Find("Friends").gameObject.activeSelf);

            SignIn();

            Assert.True(FB.IsLoggedIn);
            Assert.False(string.IsNullOrEmpty(MultiplayerWebRequestManager.socialLoginToken));
            Assert.Equal("Ana A.", Users.LocalUser.SocialData.displayName);
            Assert.True(Panel.transform.Find("Friends").gameObject.activeSelf);
            Assert.False(Panel.transform.Find("Connect").gameObject.activeSelf);
            // Cleo is a friend (offline), Dan's request waits for Ana's answer.
            Assert.Equal(new[] { "3", "4" }, Rows().Select(r => r.userID).OrderBy(id => id).ToArray());
            Assert.Equal("Offline", Description("3"));
            Assert.True(Shows("3", "unfriendButton"));
            Assert.True(Shows("4", "acceptFriendRequestButton") && Shows("4", "rejectFriendRequestButton"));
            Assert.False(Shows("4", "cancelFriendRequestButton"));
            // Rejected from his row, Dan's row goes (and leaves no destroyed child in the list's layout).
            Click("4", "rejectFriendRequestButton");
            Assert.True(Until(() => Rows().Length == 1));
            EngineLoop.Run(1);
            Assert.DoesNotContain(Warnings, w => w.Contains("MissingReferenceException"));

            PanelButton("Friends/Logout").onClick.Invoke();
            EngineLoop.Run(2);

            Assert.False(FB.IsLoggedIn);
            Assert.Equal(ChatState.Disconnected, ((ChatClient)typeof(P2PManager).GetField("chatClient", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Scene.Resolve<P2PManager>())).State);
            Assert.False(Users.LocalUser.SocialData.IsConnected);
            Assert.Empty(Users.GetDisplayedFriendsListUsers());
            Assert.True(Panel.transform.Find("Connect").gameObject.activeSelf);
            Assert.True(PanelButton("Connect/ConnectButton").gameObject.activeSelf);
        }

        [Fact]
        public void FacebookSignInThroughTheWebViewReadsTheTokenFromTheRedirectAndClosesTheView()
        {
            FacebookAccounts.SignInAccount = Ana;
            Scene.Resolve<FacebookManager>().LogInThroughWeb();

            var provider = Scene.Resolve<WebViewProvider>();
            Assert.Equal(WebViewActivity.FacebookLogin, provider.CurrentActivity);
            var page = ((Component)provider.CurrentWebView.Value).GetComponentInChildren<UniWebView>(true);
            Assert.StartsWith(Backend.Prefix + "facebook/login?redirect_uri=", page.Url);
            // Facebook's login page redirects to the app's scheme with the token.
            var redirect = FacebookAccounts.WebLogin(page.Url);
            Assert.StartsWith("taldevik-", redirect);
            page.Load(redirect);

            Assert.True(Until(() => Rows().Length == 2));
            Assert.Equal("1", Scene.Resolve<P2PManager>().UserId);
            Assert.Equal("Ana A.", Users.LocalUser.SocialData.displayName);
            Assert.False(provider.CurrentWebView.Value.IsActive.Value);
        }

        [Fact]
        public void AFriendRequestAcceptedByThePeerMakesThemFriendsAndUnfriendingTellsThePeer()
        {
            SignIn();
            var ben = Connect("2", "1002");
            MeetInRoom("2", "Ben B.");

            Social.SendFriendRequest("2");

            Assert.True(Until(() => ben.Last("FR") != null));
            var request = JsonUtility.FromJson<FriendRequest>(ben.Last("FR").body);
            Assert.Equal("1", request.fromUserId);
            Assert.Equal("2", request.toUserId);
            Assert.Equal("1", ben.Last("FR").fromUserId);
            Assert.Equal(Relationship.Pending, RelationshipOf("2"));
            Assert.True(Until(() => Shows("2", "cancelFriendRequestButton")));

            // Ben accepts on the backend and answers over chat, as the app does.
            var answer = ben.Rest("PATCH", request.responseURL, "{\"status\": \"accepted\"}");
            ben.Send("1", "FRR", answer.ToObject<FriendRequestResponse>());

            Assert.True(Until(() => RelationshipOf("2") == Relationship.Friend && BarText != null && BarText.Contains("Ben B.")));
            Assert.True(Until(() => Shows("2", "unfriendButton")));
            Assert.True(Until(() => Description("2") != null && Description("2").Contains("Online")));

            Click("2", "unfriendButton");
            Assert.True(Until(() => BarText != null && Bar.Find("Accept").gameObject.activeSelf));
            Bar.Find("Accept").GetComponent<Button>().onClick.Invoke();

            Assert.True(Until(() => ben.Last("FRU") != null));
            Assert.Equal("1", ben.Last("FRU").fromUserId);
            Assert.Equal(Relationship.Stranger, RelationshipOf("2"));
            Assert.Equal(0, (int)ben.Rest("GET", Backend.Prefix + "api/v2/friends/")["count"]);
        }

        [Fact]
        public void AnUnfriendThatCannotReachTheServerFails()
        {
            Exception error = null;
            Scene.Resolve<IRestClient>().Delete("http://127.0.0.1:9/api/v2/friendships/1/", new System.Collections.Generic.Dictionary<string, string>())
                .Subscribe(_ => { }, e => error = e);

            Assert.True(Until(() => error != null));
            Assert.Equal((System.Net.HttpStatusCode)0, ((UnityWebRequestErrorException)error).StatusCode);
        }

        [Fact]
        public void IncomingRequestsAreAnsweredFromTheRowOrTheNotificationAndThePeerHearsTheAnswer()
        {
            SignIn();
            var dan = Connect("4", "1004");
            var ben = Connect("2", "1002");
            MeetInRoom("2", "Ben B.");

            // Dan's waiting request, accepted from his row.
            Click("4", "acceptFriendRequestButton");
            Assert.True(Until(() => dan.Last("FRR") != null));
            var accepted = JsonUtility.FromJson<FriendRequestResponse>(dan.Last("FRR").body);
            Assert.Equal("accepted", accepted.status);
            Assert.StartsWith(Backend.Prefix + "api/v2/friendships/", accepted.friendship_url);
            Assert.True(Until(() => RelationshipOf("4") == Relationship.Friend && Shows("4", "unfriendButton")));

            // Ben asks now: the request shows on the bar and Ana says no there.
            var sent = ben.Rest("POST", Backend.Prefix + "api/v2/users/1/friend-requests/", "user-id=2", "application/x-www-form-urlencoded");
            ben.Send("1", "FR", new FriendRequest { responseURL = (string)sent["url"], fromUserId = "2", toUserId = "1" });
            Assert.True(Until(() => BarText != null && BarText.Contains("Ben B.")));
            Assert.Equal(Relationship.Stranger, RelationshipOf("2"));
            Bar.Find("Reject").GetComponent<Button>().onClick.Invoke();

            Assert.True(Until(() => ben.Last("FRR") != null));
            Assert.Equal("rejected", JsonUtility.FromJson<FriendRequestResponse>(ben.Last("FRR").body).status);
            Assert.Equal(Relationship.Stranger, RelationshipOf("2"));
            Assert.Equal(0, (int)ben.Rest("GET", Backend.Prefix + "api/v2/friend-requests/")["count"]);
        }

        [Fact]
        public void FriendsComeOnlineAndGoOfflineInTheList()
        {
            SignIn();
            Assert.Equal("Offline", Description("3"));

            var cleo = Connect("3", "1003");
            EngineLoop.Run(2);
            cleo.AddFriends("1");

            Assert.True(Until(() => Description("3").Contains("Online")));
            Assert.True(Shows("3", "joinButton") && Shows("3", "inviteButton"));
            Assert.True(Until(() => cleo.Statuses.ContainsKey("1") && cleo.Statuses["1"] == ChatUserStatus.Online));

            cleo.Disconnect();

            Assert.True(Until(() => Description("3") == "Offline"));
            Assert.False(Shows("3", "joinButton"));
        }

        [Fact]
        public void TheSocialTabOfAGameSharesTheInviteLinkAndLoadsItsTutorial()
        {
            var game = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data/api/v2/games/stadium-1.json"))
                .Replace("{\"tabs\": {\"elements\": [{\"id\": \"angles\", \"name\": \"AnglesTab\"}, {\"id\": \"highlights\", \"name\": \"MomentsTab\"}]}}",
                    "{\"tabs\": {\"elements\": [{\"id\": \"social\", \"name\": \"SocialTab\"}]}, \"socialTabTutorialConfigurationURL\": \"{server}/api/v2/social-tab-tutorial/\"}");
            using (var client = new System.Net.WebClient())
            {
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Backend.Prefix + "api/v2/games/stadium-1", game);
            }
            SignIn();

            Open("stadium-1");
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<SocialTab>() != null));
            var tab = UnityEngine.Object.FindObjectOfType<SocialTab>();
            Assert.True(Until(() => tab.GetComponentInChildren<UnityEngine.UI.Extensions.HorizontalScrollSnap>(true).ChildCount == 3));

            tab.transform.Find("Share").GetComponent<Button>().onClick.Invoke();

            var shown = VoxelBusters.NativePlugins.NPBinding.Sharing.LastShown;
            Assert.StartsWith(Backend.Prefix + "share/invite", shown.URL);
            Assert.Contains("game_id=", shown.URL);
            Assert.False(tab.transform.Find("Share").GetComponent<Button>().interactable);
            EngineLoop.Run(2);
            Assert.True(tab.transform.Find("Share").GetComponent<Button>().interactable);
        }
    }
}
