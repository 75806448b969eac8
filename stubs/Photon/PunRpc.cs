// Stand-ins for PUN classic's RPC surface: Photon.MonoBehaviour (a MonoBehaviour that finds its
// PhotonView), the [PunRPC] marker, the RPC targets and PhotonView.RPC. Calls sent to other
// clients go nowhere: on one machine there are no others.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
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

public partial class PhotonView
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
    }
}
