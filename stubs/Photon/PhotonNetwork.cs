// Stand-in for Photon PUN classic on one machine: not connected and in no room at start.
// PhotonNetwork is the app's client of an in-memory PhotonServer (PhotonServer.cs) that other
// clients of this process (PhotonClient, made by test code) reach too: connecting, creating,
// joining and leaving rooms, player properties, RPCs and network-instantiated objects. Results
// arrive on a later frame as PUN's callback messages (OnConnectedToMaster, OnJoinedRoom,
// OnLeftRoom, OnPhotonPlayerConnected, OnPhotonPlayerPropertiesChanged, the On...Failed ones),
// sent to every active MonoBehaviour that has the method, as PUN does.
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

    public string userId { get { return UserId; } }

    /// <summary>The actor number in the current room (-1 outside a room).</summary>
    public int ID { get; internal set; }

    /// <summary>The client this player belongs to (null for a record made by the app).</summary>
    internal PhotonClient Client { get; set; }

    /// <summary>True for the player of this client.</summary>
    public bool IsLocal { get { return PhotonNetwork.IsLocalPlayer(this); } }

    public Hashtable CustomProperties { get { return properties; } }

    public Hashtable customProperties { get { return properties; } }

    public PhotonPlayer(string userId)
    {
        UserId = userId;
        ID = -1;
    }

    /// <summary>A player record made by the app itself (an offline stand-in player), with its actor number and properties.</summary>
    public PhotonPlayer(bool isLocal, int actorID, Hashtable properties)
    {
        UserId = actorID.ToString();
        ID = actorID;
        if (properties != null)
        {
            foreach (var pair in properties) this.properties[pair.Key] = pair.Value;
        }
    }

    /// <summary>Merges the properties (a null value removes a key); in a room every client hears of the change.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        PhotonServer.Instance.SetPlayerProperties(this, propertiesToSet);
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

    /// <summary>The actor number of the master client: the player who has been in the room longest.</summary>
    public int MasterClientId { get { return players.Count == 0 ? -1 : players[0].ID; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1}/{2} players.", Name, PlayerCount, maxPlayers);
    }
}

public static partial class PhotonNetwork
{
    static AppClient client = new AppClient();

    static PhotonNetwork()
    {
        EngineLoop.ResetHooks += () => client = new AppClient();
    }

    public static readonly ServerSettings PhotonServerSettings = new ServerSettings();

    /// <summary>The app's client of the in-memory server.</summary>
    public static PhotonClient Client { get { return client; } }

    public static bool autoJoinLobby { get { return client.AutoJoinLobby; } set { client.AutoJoinLobby = value; } }
    public static bool connected { get { return client.Connected; } }
    public static bool connecting { get { return client.Connecting; } }
    public static PhotonPlayer player { get { return client.Player; } }
    public static bool connectedAndReady { get { return client.Connected && !client.Connecting; } }
    public static bool insideLobby { get { return client.InsideLobby; } }
    public static Room room { get { return client.Room; } }
    public static bool inRoom { get { return client.Room != null; } }
    public static bool isMasterClient { get { return client.IsMasterClient; } }

    /// <summary>The players in the room, this client's among them; none outside a room.</summary>
    public static PhotonPlayer[] playerList { get { return client.PlayerList; } }

    internal static bool IsLocalPlayer(PhotonPlayer player)
    {
        return player == client.Player;
    }

    public static PhotonPlayer[] otherPlayers { get { return client.OtherPlayers; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        return client.ConnectUsingSettings(gameVersion);
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return client.CreateRoom(roomName, roomOptions);
    }

    public static bool JoinRoom(string roomName)
    {
        return client.JoinRoom(roomName);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte maxPlayers, MatchmakingMode matchingType,
        TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        return client.JoinRandomRoom(expectedCustomRoomProperties, maxPlayers);
    }

    public static bool LeaveRoom()
    {
        return client.LeaveRoom();
    }

    public static void Disconnect()
    {
        client.Disconnect();
    }

    /// <summary>Makes the prefab from Resources on this client, owned by this client's player; the others in the room make it too.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return client.InstantiateLocal(prefabName, position, rotation);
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

    /// <summary>The app's client: callbacks go to every active MonoBehaviour; network objects are made in the scene.</summary>
    sealed class AppClient : PhotonClient
    {
        readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

        internal override void Deliver(string method, object argument)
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

        internal GameObject InstantiateLocal(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (Room == null) return null;
            var record = PhotonServer.Instance.Instantiate(this, prefabName, position, rotation);
            return Make(record);
        }

        internal override void MakeObject(NetworkObject record)
        {
            Make(record);
        }

        GameObject Make(NetworkObject record)
        {
            var prefab = Resources.Load<GameObject>(record.PrefabName);
            if (prefab == null)
            {
                Debug.LogError("[PhotonNetwork] No prefab in Resources named " + record.PrefabName);
                return null;
            }
            var instance = UnityEngine.Object.Instantiate(prefab, record.Position, record.Rotation);
            var view = instance.GetComponent<PhotonView>();
            if (view != null)
            {
                view.viewID = record.ViewId;
                view.owner = record.Owner;
                views[record.ViewId] = view;
            }
            if (record.Data != null)
            {
                foreach (var copyView in instance.GetComponentsInChildren<PhotonView>(true)) copyView.instantiationData = record.Data;
            }
            return instance;
        }

        internal override void DestroyObject(NetworkObject record)
        {
            PhotonView view;
            if (!views.TryGetValue(record.ViewId, out view)) return;
            views.Remove(record.ViewId);
            if (view != null) UnityEngine.Object.Destroy(view.gameObject);
        }

        internal override void ReceiveRpc(int viewId, string method, object[] parameters)
        {
            PhotonView view;
            if (!views.TryGetValue(viewId, out view) || view == null) return;
            view.Invoke(method, parameters);
        }
    }
}
