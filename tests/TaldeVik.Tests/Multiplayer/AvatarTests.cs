using System.Linq;
using Newtonsoft.Json;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Seating;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    public class AvatarTests : MultiplayerTest
    {
        static readonly LivatarCustomizationData Look = new LivatarCustomizationData
        {
            model = new LivatarCustomizationID("fans", "model", "model-2"),
            hat = new LivatarCustomizationID("fans", "hat", "hat-2"),
            logo = new LivatarCustomizationID("fans", "logo", "logo-1"),
            color = "#1E90FF"
        };

        /// <summary>User 2 joins the app's room with its look, name and voice status, and spawns its avatar and voice
        /// as the app's LivatarController does, then asks the master for a seat.</summary>
        NetworkObject JoinWithAvatar(string roomId, bool muted)
        {
            ConnectOther();
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable
            {
                { "Customization", JsonConvert.SerializeObject(Look) },
                { "RandomName", JsonConvert.SerializeObject("Lucky Keeper") },
                { "voiceStatus", JsonConvert.SerializeObject(new VoiceStatus(muted)) }
            });
            Other.JoinRoom(roomId);
            Assert.True(Until(() => Other.Room != null));
            var avatar = Other.Instantiate("LivatarController");
            Other.Instantiate("PhotonVoiceController");
            Other.RPC(avatar.ViewId, "RequestSeatRPC", PhotonTargets.All, "stadium-1", Other.Player.ID);
            return avatar;
        }

        [Fact]
        public void InARoom_EachUserHasASeat_OthersShowAnAvatarWithAHaloAndVoice()
        {
            Open("stadium-1");
            var room = Run(Matchmaking.JoinRandomOrCreate(Fans("stadium-1")));
            var seats = Scene.Resolve<SeatingProvider>().SeatingArrangement.Seats;

            // The app spawns its own avatar and voice and, as master, takes the first seat.
            Assert.True(Until(() => PhotonNetwork.player.CustomProperties["sid"] != null));
            Assert.Equal(0, PhotonNetwork.player.CustomProperties["sid"]);
            Assert.Equal("stadium-1", PhotonNetwork.player.CustomProperties["pid"]);
            var mine = Object.FindObjectsOfType<LivatarController>().Single();
            Assert.True(mine.photonView.isMine);
            Assert.True(Until(() => PhotonVoiceNetwork.IsConnected), string.Join("\n", Warnings));

            // The avatar catalogue (the customization bundles) is in before user 2 arrives.
            Assert.True(Until(() => Project.Resolve<CustomizationManager>().Database.Value != null), string.Join("\n", Warnings));
            JoinWithAvatar(room.RoomId, muted: false);

            // The master gives user 2 the next seat; its avatar sits there with its look and a halo with its name.
            Assert.True(Until(() => LivatarManager.takenSeats.ContainsKey("1")));
            Assert.Equal(1, Other.Player.CustomProperties["sid"]);
            Assert.Equal(PhotonNetwork.player.ID, LivatarManager.takenSeats["0"]);
            Assert.Equal(Other.Player.ID, LivatarManager.takenSeats["1"]);
            LivatarBuilder builder = null;
            Assert.True(Until(() => (builder = Object.FindObjectsOfType<LivatarBuilder>().FirstOrDefault(b => b.transform.parent == seats[1].transform && b.transform.childCount > 0)) != null), string.Join("\n", Warnings));
            Assert.Equal("model-2(Clone)", builder.transform.GetChild(0).name);
            var halo = Object.FindObjectOfType<LivatarHaloUI>();
            Assert.NotNull(halo);
            Assert.Equal(builder.currentModelReferences.haloPin, halo.transform.parent);
            Assert.Equal("Lucky Keeper", halo.GetComponentsInChildren<Text>().First(t => t.name == "Name").text);

            // Voice: the app's own voice goes out unless muted, and its mute reaches user 2.
            var voices = Object.FindObjectsOfType<TaldeVik.Multiplayer.Voice.LivatarPhotonVoiceController>();
            Assert.Equal(2, voices.Length);
            var myRecorder = voices.Single(v => v.GetComponent<PhotonView>().isMine).GetComponent<PhotonVoiceRecorder>();
            var otherAudio = voices.Single(v => !v.GetComponent<PhotonView>().isMine).GetComponent<AudioSource>();
            Assert.True(myRecorder.Transmit);
            Assert.False(otherAudio.mute, "a");
            VoiceManager.SetMuteMy(true);
            Assert.False(myRecorder.Transmit, "b");
            Assert.True(Until(() => JsonConvert.DeserializeObject<VoiceStatus>((string)PhotonNetwork.player.CustomProperties["voiceStatus"]).isMuted));

            // User 2 mutes: the app silences that voice and the halo shows it muted.
            var mutedIcon = halo.GetComponentInChildren<OtherUserMuteStatusView>(true).transform.Find("Muted").gameObject;
            Assert.False(mutedIcon.activeSelf, "c");
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "voiceStatus", JsonConvert.SerializeObject(new VoiceStatus(true)) } });
            Assert.True(Until(() => otherAudio.mute));
            Assert.True(mutedIcon.activeSelf);

            // User 2 leaves: its avatar, halo and seat go.
            Other.LeaveRoom();
            Assert.True(Until(() => Object.FindObjectsOfType<LivatarController>().Length == 1));
            Assert.True(Until(() => !LivatarManager.takenSeats.ContainsKey("1")), string.Join("\n", Warnings));
            Assert.Null(Object.FindObjectOfType<LivatarHaloUI>());
        }
    }
}
