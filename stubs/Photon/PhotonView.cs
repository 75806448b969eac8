// Stand-in for PUN classic's PhotonView: the network identity of an object made by
// PhotonNetwork.Instantiate (view id and owner) and its RPCs, sent through the in-memory server
// (PhotonServer.cs) to the copies of the view on the clients in the room.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public partial class PhotonView : MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;
    public object[] instantiationData;
    public List<Component> ObservedComponents = new List<Component>();

    int offlineOwnerId;

    /// <summary>The actor number of the owner (0 for an object of the scene, or the one set for an offline view).</summary>
    public int ownerId { get { return owner == null ? offlineOwnerId : owner.ID; } set { offlineOwnerId = value; } }

    /// <summary>True when this client's player owns the view; a scene object's view belongs to the master client.</summary>
    public bool isMine
    {
        get { return owner == null ? (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient) : owner.IsLocal; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (viewID == 0 || !PhotonNetwork.inRoom)
        {
            // Not on the network: only this client's copy can run it.
            if (target != PhotonTargets.Others) Invoke(methodName, parameters);
            return;
        }
        PhotonNetwork.Client.RPC(viewID, methodName, target, parameters);
    }

    /// <summary>Runs the [PunRPC] method of that name on this object's components.</summary>
    internal void Invoke(string methodName, object[] parameters)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var count = parameters == null ? 0 : parameters.Length;
        foreach (var component in GetComponents<MonoBehaviour>())
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethods(flags | BindingFlags.DeclaredOnly).FirstOrDefault(m =>
                    m.Name == methodName && m.GetParameters().Length == count && m.IsDefined(typeof(PunRPC), false));
                if (method == null) continue;
                method.Invoke(component, parameters);
                return;
            }
        }
        Debug.LogError("[PhotonView] No RPC method " + methodName + " on " + name);
    }
}
