/*
 * Bobs this object up and down around the local position it had at Start, three units each way,
 * using unscaled time so it keeps moving while paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
 
public class Bouncer : MonoBehaviour {        
	
        void Start()
        {
                StartCoroutine(BouncePointerCoroutine());
        }

	IEnumerator BouncePointerCoroutine()
	{
		Vector3 hoverArrowStartPoint = transform.localPosition;
		
		while (true)
		{
			transform.localPosition = hoverArrowStartPoint + Vector3.up * Mathf.Sin(Time.realtimeSinceStartup * 4) * 3f;
			yield return null;
		}
	}
}
