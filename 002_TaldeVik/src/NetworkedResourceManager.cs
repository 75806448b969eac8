/*
 * Pairs networked resources with the code that wants them, keyed by a string id. If a resource
 * reports itself before a handler exists for its id, it is buffered; registering the handler later
 * replays that buffer and drops it. Once a handler exists, new resources go straight to it.
 * Instantiate spawns resources through Unity with locally numbered view IDs in offline mode, or
 * through Photon online, and passes the id as instantiation data that NetworkedResource reads in
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NetworkedResourceManager : MonoBehaviour
{
  Dictionary<string, Action<NetworkedResource>> callbacks = new Dictionary<string, Action<NetworkedResource>>();
  Dictionary<string, List<NetworkedResource>> loadedResources = new Dictionary<string, List<NetworkedResource>>();

  /// <summary>
  /// It is static, so numbering carries on across manager instances and scene loads; each offline
  /// spawn takes the next values.
  /// </summary>
  static int currentOfflineViewID = 2; // Start it at +1 of what's in the scene by default

  public static NetworkedResourceManager instance { get; private set; }

  private void Awake()
  {
    // The first manager to wake keeps the slot; later ones never replace it.
    if ( instance == null )
    {
      instance = this;
    }
  }

  public void RegisterNewOrphanHandler( string id, Action<NetworkedResource> newCallback )
  {
    // Dictionary.Add throws if a handler for this id is already registered, so the old one must be
    // unregistered first.
    callbacks.Add( id, newCallback );

    if ( loadedResources.ContainsKey( id ) )
    {
      foreach ( NetworkedResource loadedResource in loadedResources[id] )
        newCallback( loadedResource );

      loadedResources.Remove(id);
    }
  }

  public void UnregisterOrphanHandler( string id )
  {
    callbacks.Remove( id );
  }

  public void HandleNewOrphanedResource( string id, NetworkedResource newResource )
  {
    // A registered handler takes priority; the buffer only holds resources whose id has no
    // handler.
    if ( callbacks.ContainsKey( id ) )
    {
      callbacks[id]( newResource );
    }
    else if ( loadedResources.ContainsKey( id ) )
    {
      loadedResources[id].Add( newResource );
    }
    else
    {
      loadedResources.Add( id, new List<NetworkedResource>( new[] { newResource } ) );
    }
  }

  public GameObject Instantiate( string resourceName, string networkedResourceID )
  {
    System.Object[] instantiationData = new System.Object[] { networkedResourceID };
    if ( NetworkUtils.offlineMode )
    {
      GameObject newGameObject = GameObject.Instantiate( Resources.Load(resourceName), Vector3.zero, Quaternion.identity ) as GameObject;
      // This is set after Instantiate returns. NetworkedResource reads it in Start, which runs
      // later, so it still finds the id.
      newGameObject.GetComponent<PhotonView>().instantiationData = instantiationData;
      // Example: with the counter at 2, a root view plus one child view get IDs 2 and 3, and the
      // counter ends at 4. Each view's owner ID is set equal to its view ID.
      foreach (PhotonView view in GetPhotonViewsInChildrenRecursive(newGameObject))
      {
        view.ownerId = view.viewID = currentOfflineViewID;
        currentOfflineViewID++;
      }

      return newGameObject;
    }
    else
    {
      GameObject resource = Resources.Load(resourceName) as GameObject;
      
      bool isSceneOwned = resource.GetComponent<NetworkedResource>().isSceneOwned;
      if ( isSceneOwned )
      {
        if (PhotonNetwork.isMasterClient)
        {
          return PhotonNetwork.InstantiateSceneObject( resourceName, Vector3.zero, Quaternion.identity, 0, instantiationData );
        }
        else
        {
          // For scene-owned resources, only the master client creates the object, so other clients
          // get null here.
          return null;
        }
      }
      else
      {
        return PhotonNetwork.Instantiate( resourceName, Vector3.zero, Quaternion.identity, 0, instantiationData );
      }

    }
  }

  public static IEnumerable<PhotonView> GetPhotonViewsInChildrenRecursive(GameObject myGameObject)
  {
    // Walks depth-first in pre-order: the object's own view comes first, then each child's subtree
    // in transform order.
    PhotonView foundView = myGameObject.GetComponent<PhotonView>();
    if ( foundView != null )
    {
      yield return foundView;
    }

    foreach ( Transform child in myGameObject.transform )
    {
      foreach ( PhotonView view in GetPhotonViewsInChildrenRecursive(child.gameObject) )
      {
        yield return view;
      }
    }
  }
}
