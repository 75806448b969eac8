// Stand-in for PUN classic's Photon.PunBehaviour and its error codes: a MonoBehaviour whose
// overridable callbacks PhotonNetwork calls by name.
namespace Photon
{
    public class PunBehaviour : Photon.MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
        public virtual void OnDisconnectedFromPhoton() { }
    }

    /// <summary>Operation error codes in the failure callbacks (kept out of the global namespace,
    /// where the name would hide AVPro's ErrorCode).</summary>
    public static class ErrorCode
    {
        public const int JoinFailedPeerAlreadyJoined = 32750;
        public const int GameDoesNotExist = 32758;
        public const int NoRandomMatchFound = 32760;
        public const int GameFull = 32765;
        public const int GameIdAlreadyExists = 32766;
    }
}
