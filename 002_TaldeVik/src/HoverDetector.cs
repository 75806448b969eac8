/*
 * Turns events from one or more CrosshairListener objects into a single set of click, hover-start,
 * hover-end and disable events for the whole group. Init must run first: it reuses or attaches a
 * listener on each object and routes its events through a filter on the configured
 * MagicWindowActions. Toggle mode turns clicks into alternating hover start and end, and Hold mode
 * forwards each listener's hover events directly. Otherwise, hover start fires when the first
 * listener is entered and hover end when the last one is left.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoverDetector : MonoBehaviour {
		
	public event System.Action onClick;

	public event System.Action onHoverStart;

	public event System.Action onHoverEnd;

	public event System.Action onDisable;
    
    public bool showCrosshair = true;

	[System.Serializable]
	public class HoverDetectorParams {
		public MagicWindowActions MWAction = MagicWindowActions.Gaze;		
		public GameObject[] listeners;
		public bool useNetworking;
		public bool xRayCollider;
	}

	[SerializeField]
	private HoverDetectorParams hoverDetectorParams;
	/// <summary>
	/// Toggle state; it flips only when the matching hover event has a subscriber.
	/// </summary>
	private bool toggleOn;

	/// <summary>
	/// Listeners currently hovered in the non-Hold modes; Hold mode never fills it, so
	/// IsHoveredOver stays false there.
	/// </summary>
	private List<CrosshairListener> hoveringListeners = new List<CrosshairListener>(); 

	public void Init(HoverDetectorParams hoverDetectorParams) {
		this.hoverDetectorParams = hoverDetectorParams;
		
		foreach(GameObject listenerObject in hoverDetectorParams.listeners) {
			System.Action<GameObject> initializeListener = delegate(GameObject curListenerObject) {
				CrosshairListener newCrosshairListener = curListenerObject.GetComponent<CrosshairListener>();
				if (newCrosshairListener == null) {
					if (hoverDetectorParams.useNetworking) {
						// The networked variant is added only when the object has no listener yet;
						// an existing listener is reused whatever useNetworking says.
						newCrosshairListener = curListenerObject.AddComponent<NetworkedCrosshairListener>();
					} else {
						newCrosshairListener = curListenerObject.AddComponent<CrosshairListener>();		
					}
				}

				newCrosshairListener.onClick += delegate(MagicWindowActions curMWAction) {
					HandleOnClick(curMWAction);
				};

				newCrosshairListener.onHoverStart += delegate (MagicWindowActions curMWAction) {
					HandleOnHoverStart(newCrosshairListener, curMWAction);
				};

				newCrosshairListener.onHoverEnd += delegate(MagicWindowActions curMWAction) {
					HandleOnHoverEnd(newCrosshairListener, curMWAction);
				};

				newCrosshairListener.onDisable += delegate() {
					HandleOnDisable(newCrosshairListener);
				};

				if (hoverDetectorParams.xRayCollider) {
					newCrosshairListener.BecomeXrayCollider();
				}
                
                // Copied once here, so changing showCrosshair after Init does not reach the
                // listeners.
                newCrosshairListener.showCrosshair = showCrosshair;									
			};

			initializeListener(listenerObject);
		}
	}	

	private bool IsActionAllowed(MagicWindowActions curMWAction) {
		// All passes every filter; any other action passes only if it shares a flag bit with the
		// configured MWAction.
		if (curMWAction != MagicWindowActions.All && (curMWAction & hoverDetectorParams.MWAction) == 0) {
			return false;
		} 

		return true;
	}

	private void HandleOnClick(MagicWindowActions curMWAction) {

		if (!IsActionAllowed(curMWAction)) return;
		
		if ((hoverDetectorParams.MWAction & MagicWindowActions.Toggle) == MagicWindowActions.Toggle) {
			if (!toggleOn) {
				if (onHoverStart != null) {
					onHoverStart();
					toggleOn = true; 
				}			
			} else {
				if (onHoverEnd != null) {
					onHoverEnd();
					toggleOn = false; 
				}							
			}	
		} else {
			if (onClick != null) {				
				onClick();
			}				
		}
	}

	private void HandleOnHoverStart(CrosshairListener listener, MagicWindowActions curMWAction) {

		if (!IsActionAllowed(curMWAction)) return;
		
		if ((hoverDetectorParams.MWAction & MagicWindowActions.Hold) == MagicWindowActions.Hold) {
			if (onHoverStart != null) {
				onHoverStart();
			}
		} else {
			// Example with listeners A and B: entering A fires onHoverStart and entering B fires
			// nothing; leaving A fires nothing and leaving B fires onHoverEnd.
			if (hoveringListeners.Count == 0) {
				if (onHoverStart != null) {					
					onHoverStart();
				}	
			}

			hoveringListeners.Add(listener);
		}
	}

	private void HandleOnHoverEnd(CrosshairListener listener, MagicWindowActions curMWAction) {
		if (!IsActionAllowed(curMWAction)) return;

		if ((hoverDetectorParams.MWAction & MagicWindowActions.Hold) == MagicWindowActions.Hold) {
			if (onHoverEnd != null) {
				onHoverEnd();
			}
		} else {
			// Remove takes out one entry, so a listener that reported hover start twice must end
			// twice before the count reaches zero.
			hoveringListeners.Remove(listener);

			if (hoveringListeners.Count == 0) {
				if (onHoverEnd != null) {					
					onHoverEnd();
				}
			}				
		}
	}

	private void HandleOnDisable(CrosshairListener listener) {
		// Drops the listener from the hover count without raising onHoverEnd.
		hoveringListeners.Remove(listener);
		
		if (onDisable != null) {
			onDisable();
		}
	}

	public HoverDetectorParams GetHoverDetectorParams() {
		return hoverDetectorParams;
	}

	public bool IsHoveredOver() {
		return hoveringListeners.Count != 0 ? true : false;
	}	

}
