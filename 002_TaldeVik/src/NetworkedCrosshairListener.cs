/*
 * Makes the base listener's click and hover events fire locally and also replay on the other
 * clients in the Photon room. Each public override calls HandleEvent with isLocal true. The
 * matching [PunRPC] method calls it with isLocal false, so a received event fires on that client
 * but is never sent on again.
 */
using UnityEngine;

[RequireComponent( typeof( PhotonView ) )]
public class NetworkedCrosshairListener : CrosshairListener {

  public override void InvokeClick( MagicWindowActions curMWAction ) {
    HandleEvent( true, "ClickRPC", FireClick, curMWAction );
  }
  [PunRPC]
  void ClickRPC( MagicWindowActions curMWAction ) {
    HandleEvent( false, "ClickRPC", FireClick, curMWAction );
  }
  void FireClick( MagicWindowActions curMWAction ) {
    base.InvokeClick( curMWAction );
  }

  public override void InvokeHoverStart( MagicWindowActions curMWAction ) {
    HandleEvent( true, "HoverStartRPC", FireOnHoverStart, curMWAction );
  }
  [PunRPC]
  void HoverStartRPC( MagicWindowActions curMWAction ) {
    HandleEvent( false, "HoverStartRPC", FireOnHoverStart, curMWAction );
  }
  void FireOnHoverStart( MagicWindowActions curMWAction ) {
    base.InvokeHoverStart( curMWAction );
  }

  public override void InvokeHoverEnd( MagicWindowActions curMWAction ) {
    HandleEvent( true, "HoverEndRPC", FireOnHoverEnd, curMWAction );
  }
  [PunRPC]
  void HoverEndRPC( MagicWindowActions curMWAction ) {
    HandleEvent( false, "HoverEndRPC", FireOnHoverEnd, curMWAction );
  }
  void FireOnHoverEnd( MagicWindowActions curMWAction ) {
    base.InvokeHoverEnd( curMWAction );
  }

  /// <summary>
  /// The local event always fires first, whether or not an RPC follows. Outside a room, events stay
  /// local.
  /// </summary>
  void HandleEvent( bool isLocal, string rpcName, System.Action<MagicWindowActions> fireLocalEventAction, MagicWindowActions curMWAction ) {
    fireLocalEventAction( curMWAction );

    // Only calls from an override are forwarded, and they go to Others rather than All because the
    // sender has already fired its own event.
    if ( isLocal && NetworkUtils.inRoom ) {
      // The RPC sends the one MagicWindowActions argument that the receiving methods take.
      photonView.RPC( rpcName, PhotonTargets.Others, new object[] { curMWAction } );
    }
  }
}
