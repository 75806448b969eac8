using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Because NetworkManager has MonoBehaviour demands being on the same game object as PhotonView in order for the events to hit OnPhotonX delegates
/// NetworkedSceneManager was created to manage these network and scene changes and expose functions to they can be used on the game object
/// this class is on.
/// </summary>
public class NetworkedSceneManager : Coroutiner
{
  [SerializeField]
  string lobbySceneName;
  [SerializeField]
  string loadSceneName;
  [SerializeField]
  bool singlePlayer;
  [SerializeField]
  WebRequestManager webRequestManager;
  [SerializeField]
  string roomName;

  private DarkenerEffect cameraDarkener;
  bool connectInUpdate = false;
  string currentLevelName;
  private bool connectedOrConnecting { get { return NetworkUtils.connected || NetworkUtils.connecting; } }

  public static NetworkedSceneManager instance { get; private set; }

  void Awake()
  {
    // The level name is read before the singleton check so each scene copy knows where it started.
    currentLevelName = UnityEngine.Application.loadedLevelName;

    // one-time setup the photon connection and scene manager
    if ( instance == null )
    {
      // The chosen mode is applied to both Photon and NetworkUtils once; a later SetOfflineMode
      // does not change it.
      PhotonNetwork.offlineMode = NetworkUtils.offlineMode = singlePlayer;

      instance = this;
      transform.SetParent( null );
      DontDestroyOnLoad( gameObject );

      PhotonNetwork.autoJoinLobby = false;
      
      StartPersistentCoroutine( UpdateCoroutine() );

      if (currentLevelName != lobbySceneName)
      {
        currentLevelName = lobbySceneName;
        SceneManager.LoadSceneAsync(lobbySceneName);
      }
    }
    else
    {
      // Duplicates from reloaded scenes are destroyed so the persistent instance stays the only
      // one.
      DestroyImmediate( gameObject );
      return;
    }
  }

  IEnumerator UpdateCoroutine()
  {
    yield return null; //just wait a little for everything to get set up;

    while ( true )
    {
      // A connection is allowed unless data comes from web calls while the device has no internet.
      bool connectionPossible = DataEventsManager.instance.GetDataSourceMode() != DataEventsManager.DataSourceMode.webCalls || Application.internetReachability != NetworkReachability.NotReachable;

      if ( connectionPossible && connectInUpdate && !connectedOrConnecting )
      {
        // The flag is cleared before connecting so the request fires only once.
        connectInUpdate = false;
        NetworkUtils.Connect( roomName );

        if (singlePlayer)
        {
          LoadLevel(loadSceneName);
        }
      }

      if ( Input.GetKeyDown( KeyCode.B ) )
      {
        NetworkUtils.Disconnect();
      }

      yield return null;
    }
  }
  
  // Call from the editor, this is how we update rooms
  public void LoadMainLevel( string gameID, string sport, bool isLive )
  {
    roomName = gameID;
    
    if ( currentLevelName != loadSceneName )
      Connect( roomName, sport );
  }

  // Photon Callbacks
  void OnConnectedToMaster()
  {
    // The same JoinOrCreateRoom call is retried after a create failure, with no limit on
    // retries; a join failure returns to the lobby.
    if ( !NetworkUtils.offlineMode )
      PhotonNetwork.JoinOrCreateRoom( roomName, new RoomOptions { MaxPlayers = 4 }, null );
  }

  void OnPhotonJoinRoomFailed( object[] cause )
  {
    if ( !NetworkUtils.offlineMode )
    {
      Debug.LogError( "Failed to join room " + roomName );
      LoadLobby();
    }
  }

  void OnPhotonCreateRoomFailed( object[] codeAndMsg )
  {
    if ( !NetworkUtils.offlineMode )
      PhotonNetwork.JoinOrCreateRoom( roomName, new RoomOptions { MaxPlayers = 4 }, null );
  }

  void OnFailedToConnectToPhoton( DisconnectCause cause )
  {
    if ( !NetworkUtils.offlineMode )
    {
      Debug.LogError( "Failed to connect to Photon, cause: " + cause );
      LoadLobby();
    }
  }

  void OnJoinedRoom()
  {
    if ( !NetworkUtils.offlineMode )
      LoadLevel( loadSceneName );
  }

  void OnLeftRoom()
  {
    if ( !NetworkUtils.offlineMode )
      LoadLobby();
  }

  void Connect( string roomName, string sport )
  {
    if ( !connectedOrConnecting )
    {
      connectInUpdate = true;
    }
  }

  void LoadLevel( string levelName )
  {
    currentLevelName = levelName;
    // The message queue is paused during the level load so RPCs are not delivered into a
    // half-loaded scene.
    PhotonNetwork.isMessageQueueRunning = false;
    NetworkUtils.LoadLevel( levelName );
  }

  public void LoadLobby()
  {
    NetworkUtils.Disconnect();
    LoadLevel( lobbySceneName );
    DataEventsManager.instance.Abort();
  }

  public void SetOfflineMode( bool value )
  {
    singlePlayer = value;
  }

  public bool IsSinglePlayer()
  {
    return singlePlayer;
  }
}
