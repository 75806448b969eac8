using System;
using System.Linq;
using UniRx;
using TaldeVik.Social.Matchmaking;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    public class RoomTests : MultiplayerTest
    {
        [Fact]
        public void WatchWithFans_JoinsARoomOfThatGameOrCreatesOne()
        {
            Open("stadium-1");
            ConnectOther();

            // No room yet: the app creates a public one for the game.
            var created = Run(Matchmaking.JoinRandomOrCreate(Fans("stadium-1")));
            Assert.True(created.InRoom);
            Assert.Equal(RoomType.Public, created.RoomType);
            Assert.Equal("stadium-1", created.GetContentId());
            Assert.Equal(created, Matchmaking.RoomState.Value);

            // Another fan of that game finds it at random; the app sees the player arrive.
            PhotonPlayer joined = null;
            Matchmaking.OnPlayerJoined().Subscribe(p => joined = p);
            Other.JoinRandomRoom(new ContentMatchmaking(RoomType.Public, "stadium-1").Hashtable, 4);
            Assert.True(Until(() => joined != null));
            Assert.Equal(created.RoomId, Other.Room.Name);
            Assert.Equal("user-2", joined.UserId);
            Assert.Equal(new[] { "user-2" }, Matchmaking.PlayerList.Value.Select(p => p.UserId));
        }

        [Fact]
        public void WatchWithFans_JoinsTheRoomAnotherFanOpened_WatchSoloLeavesIt()
        {
            Open("stadium-1");
            ConnectOther();
            Other.CreateRoom("fans-room", new RoomOptions { MaxPlayers = 4, IsVisible = true, CustomRoomProperties = Fans("stadium-1").Hashtable });
            Assert.True(Until(() => Other.Room != null));

            var joined = Run(Matchmaking.JoinRandomOrCreate(Fans("stadium-1")));
            Assert.True(joined.InRoom);
            Assert.Equal("fans-room", joined.RoomId);
            Assert.Equal(2, joined.PlayerCount);
            Assert.True(OtherHeard("OnPhotonPlayerConnected"));

            // Watch solo: the app leaves; the other fan sees it go.
            var solo = Run(Matchmaking.LeaveRoom());
            Assert.False(solo.InRoom);
            Assert.Equal(RoomType.None, solo.RoomType);
            Assert.Equal(solo, Matchmaking.RoomState.Value);
            Assert.True(Until(() => OtherHeard("OnPhotonPlayerDisconnected")));
            Assert.Equal(1, Other.Room.PlayerCount);
        }
    }
}
