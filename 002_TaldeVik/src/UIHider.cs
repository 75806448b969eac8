/*
 * Shows and hides activatedObject with a 0.15-second transition. During it, rootGroups fade, and
 * the object either moves and scales (scale mode) or follows verticalCurve (curve mode). Show
 * activates the object before animating and Hide deactivates it afterwards, and each calls the
 * optional callback at the end. The visible state is read from activatedObject on the first call
 * and then tracked in isShowing, which flips at once, so repeated calls in the same direction are
 * ignored. Both transitions run under the same persistent coroutine key.
 */
using UnityEngine;
using System.Collections;
 
public class UIHider : Coroutiner {

	public enum HideShowModes {
		scale,
		curve
	}

    private const float HIDE_SHOW_TIME = 0.15f;	

	[SerializeField]
	private CanvasGroup[] rootGroups;
	
	[SerializeField]
	private GameObject activatedObject;

	[SerializeField]
	private HideShowModes hideShowMode;

	[SerializeField]
	private AnimationCurve verticalCurve;	

	private bool isShowing;
	
	/// <summary>
	/// Position and scale captured before the first transition; every later animation is offset
	/// from these.
	/// </summary>
	private Vector3 baseScale;
	private Vector3 basePosition;
	
	private bool baseTransformRecorded;
	
	private bool hiderInitialized;

	public void Hide(System.Action callback = null) {
		if (!hiderInitialized) {
			hiderInitialized = true;
			// Read on first use rather than assumed, so an object that is already active starts as
			// showing.
			isShowing = activatedObject.activeSelf;
		}

		if (isShowing) {
			isShowing = false;
	        StartPersistentCoroutine(HideCoroutine(callback), "ShowHide");
		}
    }
	
	public void Show(System.Action callback = null) {
		if (!hiderInitialized) {
			hiderInitialized = true;
			isShowing = activatedObject.activeSelf;
		}
		
		if (!isShowing) {
			isShowing = true;
			activatedObject.SetActive(true);
			
			// Alpha is zeroed before the object draws its first frame, so it does not flash fully
			// visible.
			foreach(CanvasGroup curGroup in rootGroups) {
				curGroup.alpha = 0;
			}
	
	        StartPersistentCoroutine(ShowCoroutine(callback), "ShowHide");		
	    } 
	}
    
    IEnumerator HideCoroutine(System.Action callback = null)
    {
    	if (!baseTransformRecorded) {
			baseScale = activatedObject.transform.localScale;
			basePosition = activatedObject.transform.localPosition;
			baseTransformRecorded = true;
		}

        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < startTime + HIDE_SHOW_TIME)
        {
            // Example: 0.075 s into a hide, lerp is 0.5, giving alpha 0.5, the object 5 units
            // forward and 1.1 times its base scale.
            float lerp = (Time.realtimeSinceStartup - startTime) / HIDE_SHOW_TIME;

			foreach (CanvasGroup curGroup in rootGroups) {
				curGroup.alpha = Mathf.Lerp (1, 0, lerp);
			}

			if (hideShowMode == HideShowModes.scale) {
	            activatedObject.transform.localPosition = basePosition + Vector3.Lerp(Vector3.zero, Vector3.forward * 10, lerp);				           
	            activatedObject.transform.localScale = baseScale * Mathf.Lerp(1, 1.2f, lerp);
            } else if (hideShowMode == HideShowModes.curve) {
            	// Evaluated at 1 - lerp, so hiding plays the curve backwards from its end to its
            	// start.
            	activatedObject.transform.localPosition = basePosition + new Vector3(0, verticalCurve.Evaluate(1 - lerp), 0);
            }

            yield return null;            
        }
    	
    	activatedObject.SetActive(false);
		// Alpha is restored while the object is inactive, so the next Show starts from a known
		// value.
		foreach (CanvasGroup curGroup in rootGroups) {
			curGroup.alpha = 1;				
		}
        
        if (callback != null) {
        	callback();
        }
    }
    
    IEnumerator ShowCoroutine(System.Action callback = null)
    {
    	if (!baseTransformRecorded) {
			baseScale = activatedObject.transform.localScale;
			basePosition = activatedObject.transform.localPosition;
			baseTransformRecorded = true;
		}

        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup < startTime + HIDE_SHOW_TIME)
        {
            float lerp = (Time.realtimeSinceStartup - startTime) / HIDE_SHOW_TIME;

			foreach(CanvasGroup curGroup in rootGroups) {
           		curGroup.alpha = Mathf.Lerp(0, 1, lerp);
           	}
           	
           	if (hideShowMode == HideShowModes.scale) {
				activatedObject.transform.localPosition = basePosition + Vector3.Lerp(Vector3.forward * 10, Vector3.zero, lerp);				           
	            activatedObject.transform.localScale = baseScale * Mathf.Lerp(1.2f, 1, lerp);
	        } else if (hideShowMode == HideShowModes.curve) {
	            activatedObject.transform.localPosition = basePosition + new Vector3(0, verticalCurve.Evaluate(lerp), 0);	        	
	        }


            yield return null;            
        }
    	
		foreach(CanvasGroup curGroup in rootGroups) {
           	curGroup.alpha = 1;
        }

		if (callback != null) {
			callback();
		}
    }
    
}
