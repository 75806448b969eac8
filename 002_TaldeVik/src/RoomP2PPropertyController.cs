/*
 * A per-user property shared with the other users of the current multiplayer room under a key
 * (voice status, avatar customization, names). This user's value (it starts at the given default)
 * is kept, as JSON, in this player's Photon custom properties under the key, so the room hears of
 * each change; the other players' values come from theirs, read when this user joins a room or
 * another player arrives and on each change, and are dropped when the player or this user leaves.
 * The first argument (true for the avatar data, false for social data and voice) is not used here.
 */
using System.Linq;
using Newtonsoft.Json;
using TaldeVik.Multiplayer;

public class RoomP2PPropertyController<T> : UserPropertyController<T>
{
    public RoomP2PPropertyController(bool option, string key, T defaultValue) : base(defaultValue)
    {
        Key = key;
        Publish(defaultValue);
        MyValueChanged += Publish;
        PhotonNetworkEventDispatcher.onJoinedRoom += HandleJoinedRoom;
        PhotonNetworkEventDispatcher.onLeftRoom += HandleLeftRoom;
        PhotonNetworkEventDispatcher.onPhotonPlayerConnected += Read;
        PhotonNetworkEventDispatcher.onPhotonPlayerDisconnected += HandlePlayerLeft;
        PhotonNetworkEventDispatcher.onPhotonPlayerPropertiesChanged += HandlePropertiesChanged;
    }

    public string Key { get; private set; }

    void Publish(T value)
    {
        var properties = new ExitGames.Client.Photon.Hashtable();
        properties[Key] = JsonConvert.SerializeObject(value);
        PhotonNetwork.player.SetCustomProperties(properties);
    }

    void HandleJoinedRoom()
    {
        foreach (var player in PhotonNetwork.otherPlayers)
        {
            Read(player);
        }
    }

    void HandleLeftRoom()
    {
        foreach (var userId in OtherValues.Keys.ToList())
        {
            DropOtherValue(userId);
        }
    }

    void HandlePlayerLeft(PhotonPlayer player)
    {
        DropOtherValue(player.UserId);
    }

    void HandlePropertiesChanged(PhotonPlayer player, ExitGames.Client.Photon.Hashtable changed)
    {
        if (!player.IsLocal && changed.ContainsKey(Key))
        {
            Read(player);
        }
    }

    void Read(PhotonPlayer player)
    {
        var json = player.CustomProperties[Key] as string;
        if (player.IsLocal || json == null)
        {
            return;
        }
        StoreOtherValue(player.UserId, JsonConvert.DeserializeObject<T>(json));
    }
}
