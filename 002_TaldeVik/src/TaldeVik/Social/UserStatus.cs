/*
 * A user's online status as Photon Chat reports it; P2PManager casts the chat's status number to
 * it, so the values follow the chat's numbering.
 */
namespace TaldeVik.Social
{
    public enum UserStatus
    {
        Offline = 0,
        Online = 2
    }
}
