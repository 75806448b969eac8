/*
 * Sends connection, room, player, scene-load and destroy calls either to PhotonNetwork or, while
 * offlineMode is set, to static stubs held here. In offline mode, connected and inRoom come from
 * two private flags that only Connect and Disconnect change, room is a stub with an empty name,
 * and the player list is one stub player. Callers set offlineMode first, then use these members
 * the same way in both modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;


// Used to abstract out the ability to easily switch between offline and online mode
public static class NetworkUtils
{
  private static bool _inRoom = false;
  /// <summary>
  /// Starts as true, so until something changes it every member reads the offline stubs.
  /// </summary>
  public static bool offlineMode = true;
  // stub objects to use in offline mode
  private static Room _room = new Room( String.Empty, new RoomOptions() );
  /// <summary>
  /// In offline mode, both player and playerList return this single entry.
  /// </summary>
  private static PhotonPlayer[] _playerList = new PhotonPlayer[] { new PhotonPlayer( true, 0, new ExitGames.Client.Photon.Hashtable() ) };


  private static bool _connected = false;
  public static bool connected
  {
    get { return offlineMode ? _connected : PhotonNetwork.connected; }
    private set { _connected = value; }
  }
  /// <summary>
  /// Always reads PhotonNetwork, even in offline mode.
  /// </summary>
  public static bool connecting { get { return PhotonNetwork.connecting; } }

  public static bool inRoom
  {
    get
    {
      if ( offlineMode ) { return _inRoom; }
      else { return PhotonNetwork.inRoom; }
    }
  }

  public static Room room
  {
    get
    {
      if ( offlineMode ) { return _room; }
      else { return PhotonNetwork.room; }
    }
  }

  public static IEnumerable<PhotonPlayer> playerList
  {
    get
    {
      if ( offlineMode )
      {
        foreach ( PhotonPlayer playerRecord in _playerList )
          yield return playerRecord;
      }
      else
      {
        foreach ( PhotonPlayer player in PhotonNetwork.playerList )
        {
          // Players whose custom property holds the string "true" are skipped as spectators; a
          // missing key gives null, so those players are kept.
          if ( ( player.customProperties["SPECTATOR_MODE_ENABLED"] as string ) != "true" )
            yield return player;
        }
      }
    }
  }

  public static PhotonPlayer player
  {
    get
    {
      if ( offlineMode ) { return _playerList[0]; }
      else { return PhotonNetwork.player; }
    }
  }

  public static void Connect( string roomName )
  {
    if ( offlineMode )
      connected = _inRoom = true;
    else
      PhotonNetwork.ConnectUsingSettings( roomName );
  }

  public static void Disconnect()
  {
    if ( offlineMode )
      connected = _inRoom = false;
    else
      PhotonNetwork.Disconnect();
  }

  public static void LoadLevel( string levelName )
  {
    // The exit event is logged for the active scene before the load is requested, and the enter
    // event right after the request returns.
    DeviceAnalytics.Instance.LogEvent_SceneExited( SceneManager.GetActiveScene().name );

    if ( offlineMode )
      Application.LoadLevel( levelName );
    else
      PhotonNetwork.LoadLevel( levelName );

    DeviceAnalytics.Instance.LogEvent_SceneEntered( levelName );
  }

  public static void Destroy( GameObject gameObject )
  {
    if ( offlineMode )
      UnityEngine.Object.Destroy( gameObject );
    else
      PhotonNetwork.Destroy( gameObject );
  }
}
