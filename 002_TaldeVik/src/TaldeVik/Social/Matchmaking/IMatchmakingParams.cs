/*
 * What a room is asked for when joining or creating one: its type and the room properties.
 */
using ExitGames.Client.Photon;

namespace TaldeVik.Social.Matchmaking
{
    public interface IMatchmakingParams
    {
        RoomType RoomType { get; }
        Hashtable Hashtable { get; }
    }
}
