// Stand-in for Photon PUN classic on one machine: not connected and in no room at start.
// Connecting, creating, joining and leaving rooms work in memory: the result arrives on a later
// frame as PUN's callback messages (OnConnectedToMaster, OnJoinedRoom, OnLeftRoom, the
// On...Failed ones), sent to every active MonoBehaviour that has the method, as PUN does.
// No other machine exists, so a room can only be created: joining by name or at random fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>Why a connection ended; the app names no member, and nothing disconnects here.</summary>
public enum DisconnectCause
{
}

public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class ServerSettings
{
    public string AppID;
    public string ChatAppID;
    public string VoiceAppID;
}

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
    public bool PublishUserId;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public partial class PhotonPlayer
{
    readonly Hashtable properties = new Hashtable();

    public string UserId { get; set; }

    /// <summary>True for the player of this client.</summary>
    public bool IsLocal { get { return PhotonNetwork.IsLocalPlayer(this); } }

    public Hashtable CustomProperties { get { return properties; } }

    public Hashtable customProperties { get { return properties; } }

    public PhotonPlayer(string userId)
    {
        UserId = userId;
    }

    /// <summary>A player record made by the app itself (an offline stand-in player), with its actor number and properties.</summary>
    public PhotonPlayer(bool isLocal, int actorID, Hashtable properties)
    {
        UserId = actorID.ToString();
        if (properties != null)
        {
            foreach (var pair in properties) this.properties[pair.Key] = pair.Value;
        }
    }

    public override string ToString()
    {
        return "'" + UserId + "'";
    }
}

public partial class Room
{
    readonly Hashtable properties = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

    public Room(string roomName, RoomOptions options)
    {
        Name = roomName;
        maxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        if (options.CustomRoomProperties != null)
        {
            foreach (var pair in options.CustomRoomProperties) properties[pair.Key] = pair.Value;
        }
    }

    public string Name { get; private set; }
    public string name { get { return Name; } }
    public int maxPlayers { get; private set; }
    public bool IsOpen { get; private set; }
    public bool IsVisible { get; private set; }
    public int PlayerCount { get { return players.Count; } }
    public int playerCount { get { return players.Count; } }
    public Hashtable CustomProperties { get { return properties; } }
    public Hashtable customProperties { get { return properties; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1}/{2} players.", Name, PlayerCount, maxPlayers);
    }
}

public static partial class PhotonNetwork
{
    static readonly Queue<Action> pending = new Queue<Action>();
    static readonly PhotonPlayer localPlayer = new PhotonPlayer(Guid.NewGuid().ToString());
    static bool hooked;

    public static readonly ServerSettings PhotonServerSettings = new ServerSettings();

    public static bool autoJoinLobby = true;
    public static bool connected { get; private set; }
    public static bool connecting { get; private set; }
    public static PhotonPlayer player { get { return localPlayer; } }
    public static bool connectedAndReady { get { return connected; } }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }

    /// <summary>The players in the room, this client's among them; none outside a room.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); }
    }

    internal static bool IsLocalPlayer(PhotonPlayer player)
    {
        return player == localPlayer;
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.Where(p => p != localPlayer).ToArray(); }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected) return false;
        connecting = true;
        Later(() =>
        {
            connecting = false;
            connected = true;
            Send("OnConnectedToMaster");
            if (autoJoinLobby) JoinLobby();
        });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom) return false;
        Later(() =>
        {
            room = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions ?? new RoomOptions());
            room.players.Add(localPlayer);
            insideLobby = false;
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || inRoom) return false;
        Later(() => Send("OnPhotonJoinRoomFailed", new object[] { Photon.ErrorCode.GameDoesNotExist, "Game does not exist" }));
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte maxPlayers, MatchmakingMode matchingType,
        TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!connected || inRoom) return false;
        Later(() => Send("OnPhotonRandomJoinFailed", new object[] { Photon.ErrorCode.NoRandomMatchFound, "No match found" }));
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom) return false;
        Later(() =>
        {
            room = null;
            Send("OnLeftRoom");
            if (autoJoinLobby) JoinLobby();
        });
        return true;
    }

    public static void Disconnect()
    {
        Later(() =>
        {
            room = null;
            insideLobby = false;
            connected = false;
            Send("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>Loads the scene on this machine (no other client follows).</summary>
    public static void LoadLevel(string levelName)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    public static void Destroy(GameObject targetGo)
    {
        UnityEngine.Object.Destroy(targetGo);
    }

    static void JoinLobby()
    {
        insideLobby = true;
        Send("OnJoinedLobby");
    }

    static void Later(Action action)
    {
        if (!hooked)
        {
            hooked = true;
            EngineLoop.AfterUpdate += () =>
            {
                var count = pending.Count;
                for (int i = 0; i < count; i++) pending.Dequeue()();
            };
            EngineLoop.ResetHooks += () =>
            {
                pending.Clear();
                connected = false;
                connecting = false;
                insideLobby = false;
                room = null;
                autoJoinLobby = true;
            };
        }
        pending.Enqueue(action);
    }

    /// <summary>Calls the named callback, with the argument if one is given, on every active MonoBehaviour.</summary>
    static void Send(string method, object argument = null)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var paramCount = argument == null ? 0 : 1;
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var m = type.GetMethods(flags | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == paramCount);
                if (m == null) continue;
                m.Invoke(behaviour, argument == null ? null : new[] { argument });
                break;
            }
        }
    }
}
