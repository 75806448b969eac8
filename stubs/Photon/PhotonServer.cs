// Stand-in for the Photon Cloud game server, kept in memory in this process: rooms with their
// properties and players (actor numbers, the master being the longest in the room), player
// properties, RPCs and network-instantiated objects. PhotonClient is one connection to it:
// PhotonNetwork's static client is the app's; test code makes more to play other users. Every
// operation's outcome reaches the clients on a later frame, as PUN's callbacks do.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonServer
{
    static PhotonServer instance;
    static readonly Queue<Action> pending = new Queue<Action>();

    readonly List<Room> rooms = new List<Room>();
    readonly Dictionary<Room, List<PhotonClient>> members = new Dictionary<Room, List<PhotonClient>>();
    readonly Dictionary<Room, List<NetworkObject>> objects = new Dictionary<Room, List<NetworkObject>>();
    int nextActorId = 1;
    int nextViewId = 1001;

    static PhotonServer()
    {
        EngineLoop.AfterUpdate += () =>
        {
            var count = pending.Count;
            for (int i = 0; i < count && pending.Count > 0; i++) pending.Dequeue()();
        };
        EngineLoop.ResetHooks += () =>
        {
            pending.Clear();
            instance = null;
        };
    }

    public static PhotonServer Instance
    {
        get { return instance ?? (instance = new PhotonServer()); }
    }

    /// <summary>The open rooms.</summary>
    public IEnumerable<Room> Rooms { get { return rooms.ToList(); } }

    internal static void Later(Action action)
    {
        pending.Enqueue(action);
    }

    internal IEnumerable<PhotonClient> ClientsIn(Room room)
    {
        List<PhotonClient> list;
        return room != null && members.TryGetValue(room, out list) ? list.ToList() : new List<PhotonClient>();
    }

    internal NetworkObject[] ObjectsIn(Room room)
    {
        List<NetworkObject> list;
        return room != null && objects.TryGetValue(room, out list) ? list.ToArray() : new NetworkObject[0];
    }

    internal void Create(PhotonClient client, string roomName, RoomOptions options)
    {
        if (rooms.Any(r => r.Name == roomName))
        {
            client.Deliver("OnPhotonCreateRoomFailed", new object[] { Photon.ErrorCode.GameIdAlreadyExists, "A game with this name exists already" });
            return;
        }
        var room = new Room(roomName, options ?? new RoomOptions());
        rooms.Add(room);
        members[room] = new List<PhotonClient>();
        objects[room] = new List<NetworkObject>();
        Enter(client, room, true);
    }

    internal void Join(PhotonClient client, string roomName)
    {
        var room = rooms.FirstOrDefault(r => r.Name == roomName);
        if (room == null)
        {
            client.Deliver("OnPhotonJoinRoomFailed", new object[] { Photon.ErrorCode.GameDoesNotExist, "Game does not exist" });
        }
        else if (room.players.Contains(client.Player))
        {
            client.Deliver("OnPhotonJoinRoomFailed", new object[] { Photon.ErrorCode.JoinFailedPeerAlreadyJoined, "Peer already joined" });
        }
        else if (!room.IsOpen || (room.maxPlayers > 0 && room.PlayerCount >= room.maxPlayers))
        {
            client.Deliver("OnPhotonJoinRoomFailed", new object[] { Photon.ErrorCode.GameFull, "Game full" });
        }
        else
        {
            Enter(client, room, false);
        }
    }

    /// <summary>Joins the first open, visible, not full room whose properties hold every expected value.</summary>
    internal void JoinRandom(PhotonClient client, Hashtable expected, byte maxPlayers)
    {
        var room = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible
            && (r.maxPlayers == 0 || r.PlayerCount < r.maxPlayers)
            && (maxPlayers == 0 || r.maxPlayers == maxPlayers)
            && (expected == null || expected.All(p => Equals(r.CustomProperties[p.Key], p.Value))));
        if (room == null)
        {
            client.Deliver("OnPhotonRandomJoinFailed", new object[] { Photon.ErrorCode.NoRandomMatchFound, "No match found" });
            return;
        }
        Enter(client, room, false);
    }

    void Enter(PhotonClient client, Room room, bool created)
    {
        var player = client.Player;
        player.ID = nextActorId++;
        room.players.Add(player);
        var others = members[room].ToList();
        var existing = objects[room].ToList();
        members[room].Add(client);
        client.Room = room;
        client.InsideLobby = false;
        if (created) client.Deliver("OnCreatedRoom", null);
        client.Deliver("OnJoinedRoom", null);
        foreach (var networkObject in existing) client.MakeObject(networkObject);
        foreach (var other in others) other.Deliver("OnPhotonPlayerConnected", player);
    }

    internal void Leave(PhotonClient client)
    {
        var room = client.Room;
        if (room == null) return;
        var player = client.Player;
        room.players.Remove(player);
        members[room].Remove(client);
        var gone = objects[room].Where(o => o.Owner == player).ToList();
        foreach (var networkObject in objects[room].ToList()) client.DestroyObject(networkObject);
        objects[room].RemoveAll(o => o.Owner == player);
        client.Room = null;
        foreach (var other in members[room].ToList())
        {
            foreach (var networkObject in gone) other.DestroyObject(networkObject);
            other.Deliver("OnPhotonPlayerDisconnected", player);
        }
        if (room.PlayerCount == 0)
        {
            rooms.Remove(room);
            members.Remove(room);
            objects.Remove(room);
        }
    }

    internal NetworkObject Instantiate(PhotonClient client, string prefabName, Vector3 position, Quaternion rotation)
    {
        var room = client.Room;
        var record = new NetworkObject(nextViewId++, prefabName, client.Player, position, rotation);
        objects[room].Add(record);
        foreach (var other in members[room].Where(c => c != client).ToList())
        {
            Later(() =>
            {
                if (other.Room == room && objects[room].Contains(record)) other.MakeObject(record);
            });
        }
        return record;
    }

    internal void SetPlayerProperties(PhotonPlayer player, Hashtable properties)
    {
        var changed = new Hashtable();
        foreach (var pair in properties) changed[pair.Key] = pair.Value;
        foreach (var pair in changed)
        {
            if (pair.Value == null) player.CustomProperties.Remove(pair.Key);
            else player.CustomProperties[pair.Key] = pair.Value;
        }
        var room = rooms.FirstOrDefault(r => r.players.Contains(player));
        if (room == null) return;
        foreach (var client in members[room].ToList())
        {
            Later(() =>
            {
                if (client.Room == room) client.Deliver("OnPhotonPlayerPropertiesChanged", new object[] { player, changed });
            });
        }
    }

    /// <summary>Runs the RPC on the view's copies of the clients the target names: the sender's at once, the others' on a later frame.</summary>
    internal void Rpc(PhotonClient sender, int viewId, string method, PhotonTargets target, object[] parameters)
    {
        var room = sender.Room;
        if (room == null) return;
        foreach (var client in members[room].ToList())
        {
            var isSender = client == sender;
            var wanted = target == PhotonTargets.All
                || (target == PhotonTargets.Others && !isSender)
                || (target == PhotonTargets.MasterClient && client.IsMasterClient);
            if (!wanted) continue;
            if (isSender)
            {
                client.ReceiveRpc(viewId, method, parameters);
            }
            else
            {
                Later(() =>
                {
                    if (client.Room == room) client.ReceiveRpc(viewId, method, parameters);
                });
            }
        }
    }
}

/// <summary>An object made through PhotonNetwork.Instantiate: its view id, prefab and owner.</summary>
public class NetworkObject
{
    public NetworkObject(int viewId, string prefabName, PhotonPlayer owner, Vector3 position, Quaternion rotation)
    {
        ViewId = viewId;
        PrefabName = prefabName;
        Owner = owner;
        Position = position;
        Rotation = rotation;
    }

    public int ViewId { get; private set; }
    public string PrefabName { get; private set; }
    public PhotonPlayer Owner { get; private set; }
    public Vector3 Position { get; private set; }
    public Quaternion Rotation { get; private set; }

    /// <summary>The instantiation data its maker gave (null for none).</summary>
    public object[] Data { get; set; }
}

/// <summary>
/// One connection to the in-memory server. The app's is PhotonNetwork's; another made by test
/// code plays a second user: it keeps the callbacks, RPCs and objects it heard of in lists.
/// </summary>
public class PhotonClient
{
    public PhotonClient() : this(Guid.NewGuid().ToString())
    {
    }

    public PhotonClient(string userId)
    {
        Player = new PhotonPlayer(userId) { Client = this };
        AutoJoinLobby = true;
    }

    public PhotonPlayer Player { get; private set; }
    public bool AutoJoinLobby { get; set; }
    public bool Connected { get; private set; }
    public bool Connecting { get; private set; }
    public bool InsideLobby { get; internal set; }
    public Room Room { get; internal set; }

    public bool IsMasterClient { get { return Room != null && Room.MasterClientId == Player.ID; } }

    public PhotonPlayer[] PlayerList { get { return Room == null ? new PhotonPlayer[0] : Room.players.ToArray(); } }

    public PhotonPlayer[] OtherPlayers { get { return Room == null ? new PhotonPlayer[0] : Room.players.Where(p => p != Player).ToArray(); } }

    /// <summary>The callbacks this client heard (method name and argument), oldest first.</summary>
    public readonly List<KeyValuePair<string, object>> Callbacks = new List<KeyValuePair<string, object>>();

    /// <summary>The RPCs this client's copies of the network objects received: view id, method, parameters.</summary>
    public readonly List<KeyValuePair<int, KeyValuePair<string, object[]>>> Rpcs = new List<KeyValuePair<int, KeyValuePair<string, object[]>>>();

    /// <summary>The network objects of the room this client has a copy of.</summary>
    public readonly List<NetworkObject> Objects = new List<NetworkObject>();

    public bool ConnectUsingSettings(string gameVersion)
    {
        if (Connected || Connecting) return false;
        Connecting = true;
        PhotonServer.Later(() =>
        {
            Connecting = false;
            Connected = true;
            Deliver("OnConnectedToMaster", null);
            if (AutoJoinLobby) JoinLobby();
        });
        return true;
    }

    public bool CreateRoom(string roomName, RoomOptions roomOptions)
    {
        if (!Connected || Room != null) return false;
        var name = roomName ?? Guid.NewGuid().ToString();
        PhotonServer.Later(() => PhotonServer.Instance.Create(this, name, roomOptions));
        return true;
    }

    public bool JoinRoom(string roomName)
    {
        if (!Connected || Room != null) return false;
        PhotonServer.Later(() => PhotonServer.Instance.Join(this, roomName));
        return true;
    }

    public bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte maxPlayers)
    {
        if (!Connected || Room != null) return false;
        PhotonServer.Later(() => PhotonServer.Instance.JoinRandom(this, expectedCustomRoomProperties, maxPlayers));
        return true;
    }

    public bool LeaveRoom()
    {
        if (Room == null) return false;
        PhotonServer.Later(() =>
        {
            if (Room == null) return;
            PhotonServer.Instance.Leave(this);
            Deliver("OnLeftRoom", null);
            if (AutoJoinLobby && Connected) JoinLobby();
        });
        return true;
    }

    public void Disconnect()
    {
        PhotonServer.Later(() =>
        {
            PhotonServer.Instance.Leave(this);
            InsideLobby = false;
            var wasConnected = Connected;
            Connected = false;
            if (wasConnected) Deliver("OnDisconnectedFromPhoton", null);
        });
    }

    /// <summary>Makes a network object owned by this client's player in its room (a test client keeps only the record).</summary>
    public NetworkObject Instantiate(string prefabName)
    {
        if (Room == null) return null;
        var record = PhotonServer.Instance.Instantiate(this, prefabName, Vector3.zero, Quaternion.identity);
        Objects.Add(record);
        return record;
    }

    /// <summary>Sends an RPC to the copies of the view on the clients the target names.</summary>
    public void RPC(int viewId, string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.Instance.Rpc(this, viewId, methodName, target, parameters);
    }

    void JoinLobby()
    {
        InsideLobby = true;
        Deliver("OnJoinedLobby", null);
    }

    internal virtual void Deliver(string method, object argument)
    {
        Callbacks.Add(new KeyValuePair<string, object>(method, argument));
    }

    internal virtual void MakeObject(NetworkObject record)
    {
        if (!Objects.Contains(record)) Objects.Add(record);
    }

    internal virtual void DestroyObject(NetworkObject record)
    {
        Objects.Remove(record);
    }

    internal virtual void ReceiveRpc(int viewId, string method, object[] parameters)
    {
        Rpcs.Add(new KeyValuePair<int, KeyValuePair<string, object[]>>(viewId, new KeyValuePair<string, object[]>(method, parameters)));
    }
}
