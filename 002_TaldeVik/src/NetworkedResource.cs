/*
 * Registers an object spawned with instantiation data with NetworkedResourceManager, under a
 * string id taken from the first data entry, so code waiting on that id can pick the object up.
 */
using UnityEngine;

[RequireComponent( typeof( PhotonView ) )]
public class NetworkedResource : MonoBehaviour
{
  public bool isSceneOwned = false;
  [SerializeField]
  private string id;
  private int myPhotonPlayerID;

  public PhotonView photonView {get; private set;}

  private void Start()
  {
    photonView = GetComponent<PhotonView>();

    myPhotonPlayerID = photonView.ownerId;

    // handle instantiation data
    if ( photonView.instantiationData != null && photonView.instantiationData.Length > 0 )
    {
      // The manager's Instantiate puts the resource id at index 0. Without data, the serialized id
      // keeps its inspector value.
      id = photonView.instantiationData[0].ToString();
    }
    else
    {
      Debug.LogError( "Networked Resource " + gameObject.name + " does not have proper instantiation data." );
    }

    if ( NetworkedResourceManager.instance != null )
      NetworkedResourceManager.instance.HandleNewOrphanedResource( id, this );
    else
      Debug.LogError( "Networked Resource " + gameObject.name + " could not find an instance of NetworkedResourceManager" );
  }
}
