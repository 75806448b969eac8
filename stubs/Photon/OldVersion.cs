// Stand-in for the parts of PUN classic that the older version's networked scenes call: offline
// mode, join-or-create, the message queue switch, networked instantiation (whose views carry the
// instantiation data), the one-player RPC and the
// serialization stream.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class PhotonNetwork
{
    /// <summary>Offline: rooms are made at once without a server, as PUN's offline mode does.</summary>
    public static bool offlineMode { get; set; }

    public static bool isMessageQueueRunning { get; set; } = true;

    /// <summary>Joins the room of that name if the server holds it, else creates (and joins) it.</summary>
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!client.Connected || client.Room != null) return false;
        PhotonServer.Later(() =>
        {
            if (PhotonServer.Instance.Rooms.Any(r => r.Name == roomName)) PhotonServer.Instance.Join(client, roomName);
            else PhotonServer.Instance.Create(client, roomName, roomOptions);
        });
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        var copy = Instantiate(prefabName, position, rotation, group);
        if (copy == null) return null;
        // The data travels with the object to the other clients' copies.
        PhotonServer.Instance.ObjectsIn(room).Last(o => o.ViewId == copy.GetComponent<PhotonView>().viewID).Data = data;
        foreach (var view in copy.GetComponentsInChildren<PhotonView>(true))
        {
            view.instantiationData = data;
        }
        return copy;
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Instantiate(prefabName, position, rotation, group, data);
    }
}

public partial class PhotonView
{
    /// <summary>Sent to one player: on one machine that player is this one, so nothing is sent.</summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
    }
}

/// <summary>The stream of OnPhotonSerializeView: values written in order and read back in order.</summary>
public class PhotonStream
{
    readonly List<object> values = new List<object>();
    int readIndex;

    public PhotonStream(bool write)
    {
        isWriting = write;
    }

    public bool isWriting { get; private set; }
    public bool isReading { get { return !isWriting; } }

    public void Serialize(ref int value)
    {
        if (isWriting) values.Add(value); else value = (int)values[readIndex++];
    }

    public void Serialize(ref float value)
    {
        if (isWriting) values.Add(value); else value = (float)values[readIndex++];
    }

    /// <summary>The written values as a stream to read (another client's copy receiving them).</summary>
    public PhotonStream ToReader()
    {
        var reader = new PhotonStream(false);
        reader.values.AddRange(values);
        return reader;
    }
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    public double timestamp;
}

public partial class Room
{
    /// <summary>Merges the properties into the room's (a null value removes its key).</summary>
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
    {
        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null) properties.Remove(pair.Key); else properties[pair.Key] = pair.Value;
        }
    }
}

public static partial class PhotonNetwork
{
    /// <summary>The network clock in seconds: this machine's real time since start.</summary>
    public static double time { get { return UnityEngine.Time.realtimeSinceStartup; } }
}

/// <summary>PUN's helper for the active scene's name.</summary>
public static class SceneManagerHelper
{
    public static string ActiveSceneName { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
}

