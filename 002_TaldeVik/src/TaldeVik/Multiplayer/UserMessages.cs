/*
 * Declares UserMessages, a class with no members, in the multiplayer namespace.
 */
namespace TaldeVik.Multiplayer
{
    using ExitGames.Client.Photon;
    using UnityEngine;

    public class UserMessages
    {
    }
}
