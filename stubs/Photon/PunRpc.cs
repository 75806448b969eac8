// Stand-ins for PUN classic's RPC surface: Photon.MonoBehaviour (a MonoBehaviour that finds its
// PhotonView), the [PunRPC] marker and the RPC targets (PhotonView.cs sends the calls).
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView photonViewCache;

        /// <summary>The object's PhotonView, found once and kept, as PUN does.</summary>
        public PhotonView photonView
        {
            get
            {
                if (ReferenceEquals(photonViewCache, null)) photonViewCache = GetComponent<PhotonView>();
                return photonViewCache;
            }
        }
    }
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient
}
