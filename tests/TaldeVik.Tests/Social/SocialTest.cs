using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaldeVik.Multiplayer;
using TaldeVik.Social;
using TaldeVik.Tests.MainScene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Social
{
    /// <summary>
    /// The app is user 1 (Ana, Facebook id 1001) in scene "Taldevik" with the backend stand-in's social
    /// data: Cleo (3) is her friend, Dan (4) has sent her a friend request, Ben (2) is a stranger. The
    /// other users are peers driven here: a Photon Chat client of the stand-in and a backend session.
    /// </summary>
    public abstract class SocialTest : MainSceneTest
    {
        protected static readonly FacebookAccount Ana = new FacebookAccount { Id = "1001", Name = "Ana" };

        protected SocialTest()
        {
            MultiplayerWebRequestManager.socialLoginToken = null;
        }

        protected static SocialManager Social { get { return Scene.Resolve<SocialManager>(); } }
        protected static UserManager Users { get { return Scene.Resolve<UserManager>(); } }

        protected static GameObject Panel { get { return GameObject.Find("Social/FacebookSocialPanel"); } }

        protected static Button PanelButton(string path)
        {
            return Panel.transform.Find(path).GetComponent<Button>();
        }

        /// <summary>Ana signs in with Facebook from the friends panel's connect button and her friends list comes in.</summary>
        protected void SignIn()
        {
            FacebookAccounts.SignInAccount = Ana;
            PanelButton("Connect/ConnectButton").onClick.Invoke();
            Assert.True(Until(() => Rows().Length == 2 && Scene.Resolve<P2PManager>().UserId == "1"));
            EngineLoop.Run(2);
        }

        /// <summary>The friends list's rows, by user id.</summary>
        protected static FriendListItem[] Rows()
        {
            var list = Panel.GetComponentInChildren<FriendDataScrollList>(true);
            if (list == null || !list.gameObject.activeInHierarchy) return new FriendListItem[0];
            return list.GetActiveItems().Select(i => i.GetComponent<FriendListItem>()).Where(i => i.gameObject.activeSelf).ToArray();
        }

        protected static Transform Row(string userId)
        {
            var row = Rows().FirstOrDefault(r => r.userID == userId);
            return row == null ? null : row.transform.Find("User");
        }

        protected static string Description(string userId)
        {
            var row = Row(userId);
            return row == null ? null : row.Find("Description").GetComponent<Text>().text;
        }

        protected static bool Shows(string userId, string button)
        {
            var row = Row(userId);
            return row != null && row.Find(button).gameObject.activeSelf;
        }

        protected static void Click(string userId, string button)
        {
            Row(userId).Find(button).GetComponent<Button>().onClick.Invoke();
        }

        protected static Relationship RelationshipOf(string userId)
        {
            TaldeVikUser user;
            return Users.TryGetUser(userId, out user) ? user.Relationship : (Relationship)(-1);
        }

        /// <summary>The main console's notification bar.</summary>
        protected static Transform Bar { get { return GameObject.Find("Social/MainConsoleNotificationBar").transform.Find("Dialog"); } }

        protected static string BarText
        {
            get { return Bar.gameObject.activeSelf ? Bar.Find("Title").GetComponent<Text>().text + " " + Bar.Find("Body").GetComponent<Text>().text : null; }
        }

        /// <summary>
        /// Another user: a Photon Chat client of the stand-in (serviced every frame) that keeps the
        /// private messages and status updates it gets, and a session on the backend stand-in.
        /// </summary>
        protected sealed class Peer : IChatClientListener
        {
            readonly ChatClient chat;
            readonly string prefix;
            public readonly string UserId;
            public readonly string Session;
            public readonly List<P2PMessage> Messages = new List<P2PMessage>();
            public readonly Dictionary<string, int> Statuses = new Dictionary<string, int>();

            public Peer(string backendPrefix, string userId, string facebookId)
            {
                prefix = backendPrefix;
                UserId = userId;
                var token = FacebookAccounts.Issue(new FacebookAccount { Id = facebookId }, new[] { "public_profile" }).TokenString;
                using (var client = new WebClient())
                {
                    var login = JObject.Parse(client.UploadString(prefix + "api/v2/sessions/facebook/", "client_id=test&access_token=" + System.Uri.EscapeDataString(token)));
                    Session = (string)login["access_token"]["token"];
                }
                chat = new ChatClient(this);
                Observable.EveryUpdate().Subscribe(_ => chat.Service());
            }

            public void Connect()
            {
                chat.Connect("taldevik-chat", "1", new AuthenticationValues(UserId));
            }

            public void Disconnect()
            {
                chat.Disconnect();
            }

            public void AddFriends(params string[] ids)
            {
                chat.AddFriends(ids);
            }

            /// <summary>A private message in the app's envelope: the body is JSON inside the JSON.</summary>
            public void Send(string to, string header, object body = null)
            {
                var message = new JObject { { "header", header }, { "body", body == null ? "" : JsonConvert.SerializeObject(body) } };
                chat.SendPrivateMessage(to, message.ToString(Formatting.None));
            }

            public P2PMessage Last(string header)
            {
                return Messages.LastOrDefault(m => m.header == header);
            }

            public JObject Rest(string method, string url, string body = null, string contentType = "application/json")
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Session;
                    if (method == "GET")
                    {
                        return JObject.Parse(client.DownloadString(url));
                    }
                    client.Headers[HttpRequestHeader.ContentType] = contentType;
                    var answer = client.UploadString(url, method, body ?? "");
                    return answer.Length == 0 ? null : JObject.Parse(answer);
                }
            }

            public void OnConnected()
            {
                chat.SetOnlineStatus(ChatUserStatus.Online);
            }

            public void OnPrivateMessage(string sender, object message, string channelName)
            {
                if (sender == UserId) return;
                var envelope = JsonConvert.DeserializeObject<P2PMessage>((string)message);
                envelope.fromUserId = sender;
                Messages.Add(envelope);
            }

            public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
            {
                Statuses[user] = status;
            }

            public void DebugReturn(DebugLevel level, string message) { }
            public void OnDisconnected() { }
            public void OnChatStateChange(ChatState state) { }
            public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
            public void OnSubscribed(string[] channels, bool[] results) { }
            public void OnUnsubscribed(string[] channels) { }
        }

        protected Peer Connect(string userId, string facebookId)
        {
            var peer = new Peer(Backend.Prefix, userId, facebookId);
            peer.Connect();
            return peer;
        }

        /// <summary>A user Ana meets in a room (the room's social data caches them as a stranger).</summary>
        protected void MeetInRoom(string userId, string displayName)
        {
            var user = new TaldeVikUser();
            user.SocialData = new TaldeVik.Multiplayer.Customization.SocialData(true, userId, displayName.ToLowerInvariant(), displayName, Backend.Prefix + "images/blank.png");
            user.Relationship = Relationship.Stranger;
            Users.CacheUser(user);
        }
    }
}
