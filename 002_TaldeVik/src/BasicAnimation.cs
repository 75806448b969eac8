/*
 * Drives looping sine animations each frame on this object's position, rotation and scale and on a
 * CanvasGroup's alpha, each configured separately in the Inspector. Position and scale share one
 * formula: min plus size times the absolute sine of time, clamped to [min, max] and written to
 * each enabled axis. Rotation writes a plain sine to the enabled Euler angles and alpha writes the
 * absolute sine. All use unscaled real time, so setting timeScale to zero does not stop them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicAnimation : MonoBehaviour
{
	/// <summary>
	/// Per-property settings; the axis flags pick which components get overwritten, and the other
	/// components keep their current value.
	/// </summary>
	[System.Serializable]
	private class AnimationSettings
	{
		public bool x;
		public bool y;
		public bool z;
		
		public float min;
		public float speed = 1.0f;
		public float size = 1.0f;
		public float max = 10f;
	}

	[System.Serializable]
	private class AlphaSettings
	{
		public bool activated;
		public CanvasGroup canvasGroup;

		public float speed = 1.0f;
		public float size = 1.0f;
	}

	[SerializeField]
	[Header("Position")]
	private AnimationSettings positionSettings;

	[SerializeField]
	[Header("Scale")]		
	private AnimationSettings scaleSettings;

	[Header("Rotation")]
	[SerializeField]
	private AnimationSettings rotationSettings;

	[SerializeField]
	[Header("Alpha")]
	private AlphaSettings alphaSettings;

	// Update is called once per frame
	void Update () 
	{
		// Each step reads the current transform and overwrites only enabled axes, so a settings
		// block with no axis flags leaves that property untouched.
		AnimatePosition();
		AnimateRotation();
		AnimateScale();
		AnimateAlpha();
	}
	
	private void AnimatePosition()
	{
		Vector3 localPosition = transform.localPosition;
		
		// Example: min 2, size 3, speed 1 and max 10 give values from 2 to 5; with max 4 the top
		// of the swing flattens at 4.
		float localAnim = Mathf.Clamp( positionSettings.min + ( positionSettings.size * Mathf.Abs( ( Mathf.Sin( Time.realtimeSinceStartup * positionSettings.speed ) ) ) ), positionSettings.min, positionSettings.max );
		
		if (positionSettings.x)
		{
			localPosition.x = localAnim;
		}
		
		if (positionSettings.y)
		{
			localPosition.y = localAnim;
		}
		
		if (positionSettings.z)
		{
			localPosition.z = localAnim;
		}
		
		transform.localPosition = localPosition;
	}
	
	private void AnimateRotation()
	{
		// Reads and writes world-space angles, not local ones.
		Vector3 localEuler = transform.eulerAngles;
		
		// Uses the rotation speed and swings between -360 and 360
		// degrees.
		float localAnim = (Mathf.Sin( Time.realtimeSinceStartup * (rotationSettings.speed ) ) * 360.0f);
		
		if (rotationSettings.x)
		{
			localEuler.x = localAnim;
		}
		
		if (rotationSettings.y)
		{
			localEuler.y = localAnim;
		}
		
		if (rotationSettings.z)
		{
			localEuler.z = localAnim;
		}
		
		transform.eulerAngles = localEuler;
	}
	
	private void AnimateScale()
	{
		Vector3 localScale = transform.localScale;
		
		float localAnim = Mathf.Clamp( scaleSettings.min + ( scaleSettings.size * Mathf.Abs( ( Mathf.Sin( Time.realtimeSinceStartup * scaleSettings.speed ) ) ) ), scaleSettings.min, scaleSettings.max );
		
		if (scaleSettings.x)
		{
			localScale.x = localAnim;
		}
		
		if (scaleSettings.y)
		{
			localScale.y = localAnim;
		}
		
		if (scaleSettings.z)
		{
			localScale.z = localAnim;
		}
		
		transform.localScale = localScale;
	}

	private void AnimateAlpha()
	{
		if (alphaSettings.activated)
		{
			// Swings between 0 and 1, reaching 0 twice per sine period; canvasGroup must be
			// assigned whenever activated is set.
			alphaSettings.canvasGroup.alpha = ( Mathf.Abs( ( Mathf.Sin( Time.realtimeSinceStartup * alphaSettings.speed ) ) ) );
		}
	}
}
