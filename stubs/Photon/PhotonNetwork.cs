// Stand-in for Photon PUN classic on one machine: not connected and in no room until a room is
// set; the room, its players and its custom properties are kept in memory.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>Why a connection ended; the app names no member, and nothing connects here.</summary>
public enum DisconnectCause
{
}

public class ServerSettings
{
    public string ChatAppID;
}

public class PhotonPlayer
{
    public string UserId { get; set; }

    public PhotonPlayer(string userId)
    {
        UserId = userId;
    }

    public override string ToString()
    {
        return "'" + UserId + "'";
    }
}

public class Room
{
    public string name { get; private set; }
    public int maxPlayers { get; set; }
    public readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
    readonly Hashtable properties = new Hashtable();

    public Room(string roomName, int maxPlayers)
    {
        name = roomName;
        this.maxPlayers = maxPlayers;
    }

    public int PlayerCount { get { return Players.Count; } }
    public int playerCount { get { return Players.Count; } }
    public Hashtable CustomProperties { get { return properties; } }
    public Hashtable customProperties { get { return properties; } }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1}/{2} players.", name, PlayerCount, maxPlayers);
    }
}

public static class PhotonNetwork
{
    public static readonly ServerSettings PhotonServerSettings = new ServerSettings();

    /// <summary>The room joined on this machine; null while in no room.</summary>
    public static Room room { get; set; }

    public static bool inRoom { get { return room != null; } }

    static PhotonNetwork()
    {
        EngineLoop.ResetHooks += () => room = null;
    }
}
