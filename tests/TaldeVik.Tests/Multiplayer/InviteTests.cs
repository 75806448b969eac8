using System;
using TaldeVik.Data;
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Social;
using TaldeVik.Social.Matchmaking;
using UniRx;
using Xunit;

namespace TaldeVik.Tests.Multiplayer
{
    /// <summary>Room invites and joining a friend between the app (user-1) and user 2, whose chat side is made of the
    /// app's own P2P, invite and join clients.</summary>
    public class InviteTests : MultiplayerTest
    {
        P2PManager otherChat;
        RoomInviteClient otherInvites;
        RoomJoinClient otherJoins;

        void ConnectBoth()
        {
            var appChat = Project.Resolve<IP2PClient>();
            appChat.Connect("user-1");
            otherChat = new P2PManager(Project.Resolve<ApplicationState>());
            otherInvites = new RoomInviteClient(otherChat);
            otherJoins = new RoomJoinClient(otherChat);
            otherChat.Connect("user-2");
            Assert.True(Until(() => appChat.UserId == "user-1" && otherChat.UserId == "user-2"));
            ConnectOther();
            // User 2 is a friend the app knows.
            Project.Resolve<UserManager>().CacheUser(new TaldeVikUser { SocialData = new SocialData(true, "user-2", "two", "User Two", "") });
        }

        public override void Dispose()
        {
            if (otherChat != null) otherChat.Dispose();
            base.Dispose();
        }

        [Fact]
        public void SendingAnInvite_OpensAPrivateRoom_TheFriendJoinsAndAnswers()
        {
            Open("stadium-1");
            ConnectBoth();
            var social = Project.Resolve<SocialManager>();
            var invites = Project.Resolve<RoomInviteClient>();
            RoomInvitation received = null;
            RoomInviteResponse accepted = null, rejected = null;
            otherInvites.OnRoomInviteReceived().Subscribe(i => received = i);
            invites.OnRoomInviteAccepted().Subscribe(r => accepted = r);
            invites.OnRoomInviteRejected().Subscribe(r => rejected = r);

            social.SendRoomInvite("user-2");
            Assert.True(Until(() => received != null));
            Assert.True(social.UserAlreadyInvitedToRoom("user-2"));
            var state = Matchmaking.RoomState.Value;
            Assert.True(state.InRoom);
            Assert.Equal(RoomType.Private, state.RoomType);
            Assert.Equal(state.RoomId, received.RoomId);
            Assert.Equal("user-1", received.SenderId);

            // A private room is not found at random; the invitation's room id gets the friend in.
            Other.JoinRandomRoom(new ContentMatchmaking(RoomType.Private, "stadium-1").Hashtable, 4);
            Assert.True(Until(() => OtherHeard("OnPhotonRandomJoinFailed")));
            Other.JoinRoom(received.RoomId);
            Assert.True(Until(() => Other.Room != null));
            otherInvites.AcceptRoomInvite(received);
            Assert.True(Until(() => accepted != null));
            Assert.Equal("user-2", accepted.SenderId);

            // A second invite, rejected.
            otherInvites.RejectRoomInvite(received);
            Assert.True(Until(() => rejected != null));
            Assert.Equal("user-2", rejected.SenderId);
        }

        [Fact]
        public void AReceivedInvite_IsAcceptedIntoTheFriendsRoom_OrRejected()
        {
            // The friend's game ships the social tab, which is on screen (it leaves a room when another content loads).
            Open("olympic-final");
            ConnectBoth();
            var social = Project.Resolve<SocialManager>();
            Other.CreateRoom("private-2", new RoomOptions { MaxPlayers = 4, IsVisible = false, CustomRoomProperties = new ContentMatchmaking(RoomType.Private, "olympic-final").Hashtable });
            Assert.True(Until(() => Other.Room != null));
            RoomInviteResponse answer = null;
            otherInvites.OnRoomInviteRejected().Subscribe(r => answer = r);
            otherInvites.OnRoomInviteAccepted().Subscribe(r => answer = r);
            TaldeVikUser friend;
            Assert.True(Project.Resolve<UserManager>().TryGetUser("user-2", out friend));

            // Rejected: the friend hears it, the invitation is dropped.
            otherInvites.SendRoomInvite("user-1", "private-2");
            Assert.True(Until(() => friend.RoomInvitation != null));
            social.RejectRoomInvite(friend.RoomInvitation);
            Assert.Null(friend.RoomInvitation);
            Assert.True(Until(() => answer != null));
            Assert.Equal("Reject", answer.Response);

            // Accepted: the app joins the friend's room and opens its game.
            answer = null;
            otherInvites.SendRoomInvite("user-1", "private-2");
            Assert.True(Until(() => friend.RoomInvitation != null));
            social.AcceptRoomInvite(friend.RoomInvitation);
            Assert.True(Until(() => Matchmaking.RoomState.Value.RoomId == "private-2"));
            Assert.Equal(RoomType.Private, Matchmaking.RoomState.Value.RoomType);
            Assert.True(Until(() => answer != null));
            Assert.Equal("Accept", answer.Response);
            UnityEngine.EngineLoop.Run(2);
            Assert.Equal("private-2", Matchmaking.RoomState.Value.RoomId);
            Assert.Equal(2, Other.Room.PlayerCount);
        }

        [Fact]
        public void JoiningAFriend_AsksForTheirRoomAndGoesIn_AndAnswersAFriendsAsking()
        {
            Open("olympic-final");
            ConnectBoth();
            var social = Project.Resolve<SocialManager>();
            Other.CreateRoom("fans-2", new RoomOptions { MaxPlayers = 4, IsVisible = true, CustomRoomProperties = Fans("olympic-final").Hashtable });
            Assert.True(Until(() => Other.Room != null));
            otherJoins.OnJoinRequestReceived().Subscribe(request =>
                otherJoins.SendJoinResponse(request.senderId, new RoomJoinResponse { roomId = Other.Room.Name }));

            social.JoinUser("user-2");
            Assert.True(Until(() => Matchmaking.RoomState.Value.RoomId == "fans-2"));
            Assert.Equal(RoomType.Public, Matchmaking.RoomState.Value.RoomType);

            // User 2 asks the app (now in a room) where it is: the answer names the room.
            RoomJoinResponse response = null;
            otherJoins.OnJoinRequestResponse().Subscribe(r => response = r);
            otherJoins.SendJoinRequest("user-1");
            Assert.True(Until(() => response != null));
            Assert.False(response.isError);
            Assert.Equal("fans-2", response.roomId);
            Assert.Equal("user-1", response.senderId);

            // Out of any room, the app answers with an error.
            Run(Matchmaking.LeaveRoom());
            response = null;
            otherJoins.SendJoinRequest("user-1");
            Assert.True(Until(() => response != null));
            Assert.True(response.isError);
        }
    }
}
