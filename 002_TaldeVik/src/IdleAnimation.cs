/*
 * Makes the emission of an avatar and a glass mesh pulse. Start turns emission on for both shared
 * materials and sets it to black, then each Update writes emissionColor, scaled by a wave over
 * time, to both.
 */
using UnityEngine;

public class IdleAnimation: MonoBehaviour {
	
	private SkinnedMeshRenderer avatarMesh;
	public MeshRenderer glassMesh;
	private Material avatarMaterial;
	private Material glassMaterial;
	
	public float frequency = 1f;
	public float amplitude = 1f;
	public float baseMult = 0.75f;
	
	private float lastRandomAnim;

	public Color emissionColor;

	void Start () {
		avatarMesh = GetComponent<SkinnedMeshRenderer>();
		// Editing shared materials changes every renderer that uses them. glassMesh must be
		// assigned, or this line throws.
		glassMaterial = glassMesh.sharedMaterial;
		avatarMaterial = avatarMesh.sharedMaterial;
		glassMaterial.EnableKeyword ("_EMISSION");
		avatarMaterial.EnableKeyword ("_EMISSION");
		lastRandomAnim = 0;
		avatarMaterial.SetColor ("_EmissionColor", Color.black);
		glassMaterial.SetColor ("_EmissionColor", Color.black);
	}

	void Update () {
		// PingPong(Time.time, 3) goes from 0 to 3 and back over six seconds, so phase runs from
		// 0.5 to 3.5. At Time.time 1 the phase is 1.5, and it is converted to gamma space before
		// it scales emissionColor.
		float phase = Mathf.PingPong(Time.time, 3) + 0.5f;
		
		Color newColor = emissionColor * (Mathf.LinearToGammaSpace(phase));

		
		avatarMaterial.SetColor ("_EmissionColor", newColor);
		glassMaterial.SetColor ("_EmissionColor", newColor);

		if(Time.time > lastRandomAnim + 5)
		{
			lastRandomAnim = Time.time;
		}
	}
}
