// Stand-in for PUN classic's PhotonNetwork.SetMasterClient: asks the in-memory server
// (PhotonServer.cs) to make another player of the room its master client. As a server round
// trip, the switch happens on a later frame: the player becomes the room's master (the one that
// MasterClient RPCs reach) and every client in the room hears OnMasterClientSwitched(newMaster).
using System.Linq;

public static partial class PhotonNetwork
{
    /// <summary>False when this client is in no room or the player is not in it.</summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        var room = client.Room;
        if (room == null || masterClientPlayer == null || !room.players.Contains(masterClientPlayer)) return false;
        PhotonServer.Later(() =>
        {
            // The master is the first of the room's players.
            if (!room.players.Remove(masterClientPlayer)) return;
            room.players.Insert(0, masterClientPlayer);
            foreach (var member in PhotonServer.Instance.ClientsIn(room).ToList())
            {
                member.Deliver("OnMasterClientSwitched", masterClientPlayer);
            }
        });
        return true;
    }
}
