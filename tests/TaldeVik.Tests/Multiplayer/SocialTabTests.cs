using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Social;
using TaldeVik.Social.Matchmaking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    /// <summary>
    /// The table menu's social tab of the content that ships it (the backend's "olympic-final"): its own
    /// room buttons and panels, its random-name button, the other players' views with their add-friend
    /// button, with user 2 (a client of the same Photon server) in the rooms.
    /// </summary>
    public class SocialTabTests : MultiplayerTest
    {
        const string Game = "olympic-final";

        static SocialTab Tab
        {
            get { return Object.FindObjectOfType<SocialTab>(); }
        }

        static void Press(string path)
        {
            Tab.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        }

        static bool Shown(string path)
        {
            return Tab.transform.Find(path).gameObject.activeSelf;
        }

        static SocialTabPlayerView PlayerView(int number)
        {
            return Tab.transform.Find("PublicRoom/Player" + number).GetComponent<SocialTabPlayerView>();
        }

        static string NameShown(SocialTabPlayerView view)
        {
            return view.transform.Find("NameRoot").gameObject.activeSelf ? view.transform.Find("Name").GetComponent<Text>().text : null;
        }

        /// <summary>The app's name as user 2 sees it in the room.</summary>
        string NameSeenByOther()
        {
            var me = Other.OtherPlayers.SingleOrDefault();
            var name = me == null ? null : me.CustomProperties["RandomName"] as string;
            return name == null ? null : JsonConvert.DeserializeObject<string>(name);
        }

        void OpenTab()
        {
            Open(Game);
            Assert.True(Until(() => Tab != null));
            EngineLoop.Run(2);
        }

        /// <summary>User 2 with its name, on the Photon server.</summary>
        void ConnectOtherNamed(string name)
        {
            ConnectOther();
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "RandomName", JsonConvert.SerializeObject(name) } });
        }

        [Fact]
        public void WatchWithFans_OpensAFansRoomOfTheGame_OthersShowInTheTab_WatchSoloLeaves()
        {
            OpenTab();
            Assert.True(Shown("SoloRoom") && !Shown("PublicRoom") && !Shown("Loading"));

            // No fans' room yet: the tab's button opens one for this game.
            Press("SoloRoom/WatchWithFans");
            Assert.True(Shown("Loading") && !Shown("SoloRoom"));
            Assert.True(Until(() => Matchmaking.RoomState.Value.InRoom && Shown("PublicRoom")));
            var room = Matchmaking.RoomState.Value;
            Assert.Equal(RoomType.Public, room.RoomType);
            Assert.Equal(Game, room.GetContentId());
            Assert.True(!Shown("SoloRoom") && !Shown("Loading"));

            // Another fan of the game finds it at random and shows in the tab with its name.
            ConnectOtherNamed("Lucky Keeper");
            Other.JoinRandomRoom(Fans(Game).Hashtable, 4);
            Assert.True(Until(() => Other.Room != null));
            Assert.Equal(room.RoomId, Other.Room.Name);
            Assert.True(Until(() => NameShown(PlayerView(1)) == "Lucky Keeper"));
            Assert.Equal("user-2", PlayerView(1).userID);
            Assert.False(PlayerView(2).isTaken);

            // The tab's random name button: a new name for the user, shown in the tab and to user 2.
            var myName = Tab.transform.Find("Me/Name").GetComponent<Text>();
            Project.Resolve<TaldeVik.Multiplayer.Customization.ProfileManager>().randomNameBroadcaster.SetMyValue("Nameless");
            Assert.Equal("Nameless", myName.text);
            Press("Me/RandomName");
            Assert.True(Until(() => myName.text != "Nameless"));
            Assert.Matches("^(Happy|Loud|Lucky) (Fan|Coach|Keeper)$", myName.text);
            Assert.True(Until(() => NameSeenByOther() == myName.text));

            // They leave: their view is cleared.
            Other.LeaveRoom();
            Assert.True(Until(() => !PlayerView(1).isTaken));
            Assert.Null(NameShown(PlayerView(1)));

            // Watch solo: the app leaves the room and the tab is back to its solo panel.
            Other.JoinRoom(room.RoomId);
            Assert.True(Until(() => PlayerView(1).isTaken));
            Press("PublicRoom/WatchSolo");
            Assert.True(Until(() => !Matchmaking.RoomState.Value.InRoom));
            Assert.Equal(RoomType.None, Matchmaking.RoomState.Value.RoomType);
            Assert.True(Shown("SoloRoom") && !Shown("PublicRoom"));
            Assert.False(PlayerView(1).isTaken);
            Assert.True(Until(() => OtherHeard("OnPhotonPlayerDisconnected")));
            Assert.Equal(1, Other.Room.PlayerCount);
        }

        [Fact]
        public void FromAPrivateRoom_JoinNewFansGoesToTheGamesFansRoom_AndLoadingAnotherContentLeavesTheRoom()
        {
            OpenTab();
            ConnectOtherNamed("Lucky Keeper");
            Other.CreateRoom("fans-2", new RoomOptions { MaxPlayers = 4, IsVisible = true, CustomRoomProperties = Fans(Game).Hashtable });
            Assert.True(Until(() => Other.Room != null));

            // A private room (as sending an invite opens) shows the room panel too.
            Run(Matchmaking.CreateRoom(new ContentMatchmaking(RoomType.Private, Game)));
            Assert.True(Until(() => Shown("PublicRoom") && !Shown("SoloRoom")));
            Assert.False(PlayerView(1).isTaken);

            // Join new fans: the app leaves it for the game's fans' room, where user 2 already is.
            Press("PublicRoom/JoinNewFans");
            Assert.True(Until(() => Matchmaking.RoomState.Value.RoomId == "fans-2"));
            Assert.Equal(RoomType.Public, Matchmaking.RoomState.Value.RoomType);
            Assert.True(Until(() => NameShown(PlayerView(1)) == "Lucky Keeper"));
            Assert.Equal(2, Other.Room.PlayerCount);

            // Another content loaded: the tab takes the app out of the room.
            Scene.Resolve<TaldeVik.Environment.EnvironmentProvider>().LoadContent("stadium-1");
            Assert.True(Until(() => !PhotonNetwork.inRoom && Other.Room.PlayerCount == 1));
        }
    
        [Fact]
        public void SignedIn_TheTabShowsTheUsersPicture_AndAFanMetInTheRoomCanBeAskedAsAFriend()
        {
            // Ana (user 1) signs in with Facebook from the friends panel.
            MultiplayerWebRequestManager.socialLoginToken = null;
            FacebookAccounts.SignInAccount = new FacebookAccount { Id = "1001", Name = "Ana" };
            GameObject.Find("Social/FacebookSocialPanel/Connect/ConnectButton").GetComponent<Button>().onClick.Invoke();
            var users = Project.Resolve<UserManager>();
            Assert.True(Until(() => users.LocalUser != null && users.LocalUser.SocialData != null && users.LocalUser.SocialData.IsConnected));
            OpenTab();
            Assert.False(Shown("Me/RandomName"));
            Assert.True(Shown("Me/Icon/Root/Social") && !Shown("Me/Icon/Root/Default"));

            // In a fans' room, Ben (user 2 on the backend, a stranger to her) comes in signed in too.
            Press("SoloRoom/WatchWithFans");
            Assert.True(Until(() => Matchmaking.RoomState.Value.InRoom));
            ConnectOther();
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable
            {
                { "RandomName", JsonConvert.SerializeObject("Lucky Keeper") },
                { "ProfileSocial", JsonConvert.SerializeObject(new SocialData(true, "2", "ben", "Ben", Backend.Prefix + "images/blank.png")) }
            });
            Other.JoinRoom(Matchmaking.RoomState.Value.RoomId);
            var ben = PlayerView(1);
            Assert.True(Until(() => NameShown(ben) == "Ben"));
            Assert.True(ben.transform.Find("Icon/Root/Social").gameObject.activeSelf);
            var addFriend = ben.transform.Find("AddFriend");
            Assert.True(Until(() => addFriend.Find("Add").gameObject.activeSelf));

            // His add-friend button asks him: the request is on the backend and the button waits.
            addFriend.GetComponent<Button>().onClick.Invoke();
            Assert.True(Until(() => addFriend.Find("Inactive").gameObject.activeSelf));
            Assert.False(addFriend.GetComponent<Button>().interactable);
            Assert.True(Until(() => RelationshipOf(users, "2") == Relationship.Pending));
            using (var client = new System.Net.WebClient())
            {
                client.Headers[System.Net.HttpRequestHeader.Authorization] = "Bearer " + MultiplayerWebRequestManager.socialLoginToken;
                var pending = Newtonsoft.Json.Linq.JObject.Parse(client.DownloadString(Backend.Prefix + "api/v2/friend-requests/"));
                Assert.Contains(pending["results"], r => (int)r["to_user"]["id"] == 2);
            }
        }

        static Relationship RelationshipOf(UserManager users, string id)
        {
            TaldeVikUser user;
            return users.TryGetUser(id, out user) ? user.Relationship : (Relationship)(-1);
        }
    }
}
