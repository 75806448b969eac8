using System.Linq;
using Newtonsoft.Json;
using TaldeVik.Multiplayer;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Seating;
using UnityEngine;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    public class VoiceTests : MultiplayerTest
    {
        [Fact]
        public void AnotherUsersVoiceIsPlayedFromTheirAvatar()
        {
            Open("stadium-1");
            var room = Run(Matchmaking.JoinRandomOrCreate(Fans("stadium-1")));
            Assert.True(Until(() => Project.Resolve<CustomizationManager>().Database.Value != null), string.Join("\n", Warnings));

            // User 2 joins with a look, spawns its avatar and then its voice (a network object of its own), and asks for a seat.
            ConnectOther();
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable
            {
                { "Customization", JsonConvert.SerializeObject(new LivatarCustomizationData
                {
                    model = new LivatarCustomizationID("fans", "model", "model-1"),
                    hat = new LivatarCustomizationID("fans", "hat", "hat-1"),
                    logo = new LivatarCustomizationID("fans", "logo", "logo-1"),
                    color = "#1E90FF"
                }) }
            });
            Other.JoinRoom(room.RoomId);
            Assert.True(Until(() => Other.Room != null));
            var avatar = Other.Instantiate("LivatarController");
            Other.Instantiate("PhotonVoiceController");
            Other.RPC(avatar.ViewId, "RequestSeatRPC", PhotonTargets.All, "stadium-1", Other.Player.ID);

            // The avatar sits in seat 1 with its look; the speaker playing user 2's voice sits at that avatar, not where
            // the voice object was spawned.
            var seat = Scene.Resolve<SeatingProvider>().SeatingArrangement.Seats[1];
            LivatarBuilder builder = null;
            Assert.True(Until(() => (builder = Object.FindObjectsOfType<LivatarBuilder>().FirstOrDefault(b => b.transform.parent == seat.transform && b.transform.childCount > 0)) != null), string.Join("\n", Warnings));
            var controller = Object.FindObjectsOfType<LivatarController>().Single(c => !c.photonView.isMine);
            var speaker = Object.FindObjectsOfType<PhotonVoiceSpeaker>().Single(s => !s.GetComponent<PhotonView>().isMine);
            Assert.True(Until(() => speaker.transform.parent != null));
            Assert.Contains(speaker.transform.parent, new[] { builder.currentModelReferences.mouthPin, controller.transform });
        }
    }
}
