/*
 * Syncs a transform across Photon clients. The owner writes position and rotation in
 * OnPhotonSerializeView only when they have moved past their thresholds or a resync was asked for.
 * Every other client reads the values as goals and eases toward them in Update. A new remote copy
 * asks the owner for a full sync by RPC in Start; RPCForceSync sets forceSync, and the owner's
 * next write sends both parts and clears the flag. Each packet is a DataMode int followed by one
 * or two float triples, with position first.
 */
using System;
using UnityEngine;

[RequireComponent( typeof( Transform ), typeof( PhotonView ) )]
public class NetworkedTransfrom : Photon.MonoBehaviour
{
  [SerializeField]
  private LerpParameters positionalLerpParameters;
  [SerializeField]
  private LerpParameters rotationalLerpParameters;

  /// <summary>
  /// The int value of each member goes over the wire, so reordering the members changes what
  /// receivers decode.
  /// </summary>
  public enum DataMode
  {
    position,
    rotation,
    positionAndRotation
  }

  [Serializable]
  class LerpParameters
  {
    public float lerpSpeed;
    /// <summary>
    /// For position this is compared against the squared distance, so 0.01 triggers a send after a
    /// move of 0.1 units. For rotation it is compared against the angle in degrees.
    /// </summary>
    public float rpcDistanceDelta;
    public bool send;
    [HideInInspector]
    public Vector3 goal;
    [HideInInspector]
    public Vector3 lastBroadcastValue;
  }

  private bool forceSync;

  private void Start()
  {
    // if not mine, we are a client copy of someone else's object, try to force the send
    if (!isLocallyControlled)
      photonView.RPC("RPCForceSync", photonView.owner);
  }

  private void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
  {
    if ( stream.isWriting )
    {
      if ( isLocallyControlled )
      {
        bool sendPosition = Vector3.SqrMagnitude( positionalLerpParameters.lastBroadcastValue - transform.position ) > positionalLerpParameters.rpcDistanceDelta;
        bool sendRotation = Quaternion.Angle(Quaternion.Euler(rotationalLerpParameters.lastBroadcastValue), transform.rotation ) > rotationalLerpParameters.rpcDistanceDelta;

        if ( sendPosition || sendRotation || forceSync )
        {
          // A forced sync, or a change in both parts, sends both. Otherwise only the changed part
          // is sent; for example, if only the position moved, the mode is DataMode.position.
          DataMode mode = forceSync || (sendPosition && sendRotation) ? DataMode.positionAndRotation : sendPosition ? DataMode.position : DataMode.rotation;
          int dataModeInt = (int)mode;
          stream.Serialize( ref dataModeInt );

          if (sendPosition || forceSync)
          {
            Vector3 pos = transform.position;
            stream.Serialize(ref pos.x);
            stream.Serialize(ref pos.y);
            stream.Serialize(ref pos.z);
            positionalLerpParameters.lastBroadcastValue = transform.position;
          }

          if (sendRotation || forceSync)
          {
            Vector3 rot = transform.eulerAngles;
            stream.Serialize(ref rot.x);
            stream.Serialize(ref rot.y);
            stream.Serialize(ref rot.z);
            rotationalLerpParameters.lastBroadcastValue = transform.eulerAngles;
          }

          forceSync = false;
        }
      }
      else
      {
        Debug.LogError( "stream.isWriting is true for an object that is not locally controlled.  This not expected behavior." );
      }
    }
    else if ( stream.isReading )
    {
      int recvModeInt = 0;
      float conversionFloat = 0;
      // Reads in the same order the writer wrote: the mode, then the position triple, then the
      // rotation triple, each only if the mode includes it.
      stream.Serialize( ref recvModeInt );
      DataMode recvMode = (DataMode)recvModeInt;

      bool recvPosition = (recvMode == DataMode.position || recvMode == DataMode.positionAndRotation);
      bool recvRotation = (recvMode == DataMode.rotation || recvMode == DataMode.positionAndRotation);

      if (recvPosition)
      {
        stream.Serialize(ref conversionFloat);
        Vector3 nextPos;
        nextPos.x = conversionFloat;
        stream.Serialize(ref conversionFloat);
        nextPos.y = conversionFloat;
        stream.Serialize(ref conversionFloat);
        nextPos.z = conversionFloat;
        positionalLerpParameters.goal = nextPos;
      }

      if (recvRotation)
      {
        stream.Serialize(ref conversionFloat);
        Vector3 nextRot;
        nextRot.x = conversionFloat;
        stream.Serialize(ref conversionFloat);
        nextRot.y = conversionFloat;
        stream.Serialize(ref conversionFloat);
        nextRot.z = conversionFloat;
        rotationalLerpParameters.goal = nextRot;
      }
    }
  }

  private void Update()
  {
    // Only set these things for non-locally controlled objects
    if ( !isLocallyControlled )
    {
      // The lerp factor is lerpSpeed times the frame time. For example, a lerpSpeed of 10 at 60
      // fps closes about a sixth of the remaining gap each frame, and a factor of 1 or more snaps
      // straight to the goal. Until a first packet arrives, goal is Vector3.zero, so a remote copy
      // eases toward the origin.
      transform.position = Vector3.Lerp( transform.position, positionalLerpParameters.goal, positionalLerpParameters.lerpSpeed * Time.deltaTime );
      // The rotation goal is stored as Euler angles and turned into a quaternion here every frame.
      transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.Euler( rotationalLerpParameters.goal ), rotationalLerpParameters.lerpSpeed * Time.deltaTime );
    }
  }

  [PunRPC]
  void RPCForceSync()
  {
    forceSync = true;
  }
  private bool isLocallyControlled
  {
    get { return photonView.isMine; }
  }
}
