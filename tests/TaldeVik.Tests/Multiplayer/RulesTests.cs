using System.Collections.Generic;
using Newtonsoft.Json;
using TaldeVik.Multiplayer;
using TaldeVik.Seating;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    public class RulesTests : MultiplayerTest
    {
        [Fact]
        public void RoomProperties_AreReadOnJoin_FollowChanges_AndGoWithThePlayer()
        {
            ConnectOther();
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "voiceStatus", JsonConvert.SerializeObject(new VoiceStatus(true)) } });
            Other.CreateRoom("room-2", new RoomOptions { MaxPlayers = 4, CustomRoomProperties = Fans("stadium-1").Hashtable });
            Assert.True(Until(() => Other.Room != null));
            var changes = new List<Dictionary<string, VoiceStatus>>();
            VoiceManager.voiceStatusBroadcaster.SubscribeOther(diff => changes.Add(diff));

            // Outside a room no other user is known; on joining, the values already set are read.
            Assert.False(VoiceManager.GetOtherUserMuted("user-2"));
            Run(Matchmaking.JoinRoom("room-2"));
            Assert.True(Until(() => VoiceManager.GetOtherUserMuted("user-2")));

            // A change is heard; this user's own value is published under the same key.
            Other.Player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "voiceStatus", JsonConvert.SerializeObject(new VoiceStatus(false)) } });
            Assert.True(Until(() => !VoiceManager.GetOtherUserMuted("user-2")));
            VoiceManager.SetMuteMy(true);
            Assert.True(JsonConvert.DeserializeObject<VoiceStatus>((string)PhotonNetwork.player.CustomProperties["voiceStatus"]).isMuted);

            // A user muted locally stays muted whatever they send, until one unmute, however often muted.
            VoiceManager.MuteOtherUser("user-2");
            VoiceManager.MuteOtherUser("user-2");
            Assert.True(VoiceManager.GetOtherUserMuted("user-2"));
            VoiceManager.UnmuteOtherUser("user-2");
            Assert.False(VoiceManager.GetOtherUserMuted("user-2"));

            // The player leaves: the value goes (the diff names the user with no value).
            changes.Clear();
            Other.LeaveRoom();
            Assert.True(Until(() => changes.Exists(d => d.ContainsKey("user-2") && d["user-2"] == null)));
        }

        [Fact]
        public void Seating_GivesTheFirstFreeSeat_AndNoneWhenAllAreTaken()
        {
            var arrangement = Scene.Resolve<SeatingProvider>().SeatingArrangement;
            LivatarManager.takenSeats.Clear();
            int seat;
            Assert.True(LivatarManager.TryFindSeatIndexInSeatingArrangement(arrangement, out seat));
            Assert.Equal(0, seat);
            LivatarManager.takenSeats["0"] = 7;
            Assert.True(LivatarManager.TryFindSeatIndexInSeatingArrangement(arrangement, out seat));
            Assert.Equal(1, seat);
            LivatarManager.takenSeats["1"] = 8;
            Assert.False(LivatarManager.TryFindSeatIndexInSeatingArrangement(arrangement, out seat));
            Assert.Equal(-1, seat);

            // A player's seat is freed by their id.
            LivatarManager.RemoveFromTakenSeatsById(7);
            Assert.True(LivatarManager.TryFindSeatIndexInSeatingArrangement(arrangement, out seat));
            Assert.Equal(0, seat);
        }
    }
}
