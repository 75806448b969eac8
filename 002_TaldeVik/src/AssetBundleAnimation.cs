using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AssetBundleAnimation : MonoBehaviour {
	
	#region Scripted animation meta
	/// <summary>
	/// Looks two levels below the "Scripted" object and picks a setup routine from the first
	/// '_'-separated token of each grandchild's name, ignoring case. Names that match nothing are
	/// skipped.
	/// </summary>
	public IEnumerator SetupAnimations(GameObject suiteMesh){
		
		GameObject scripted = FindChildByName(suiteMesh,"Scripted");
		
		if(scripted != null){
			Transform scriptedTransform = scripted.transform;
			for( int i = 0; i <= scriptedTransform.childCount-1; i++){
				Transform thisRoot = scriptedTransform.GetChild(i);
				for( int j = 0; j <= thisRoot.childCount-1; j++){
					Transform thisChild = thisRoot.GetChild(j);
					string[] parsedName = thisChild.name.Split('_');
					switch(parsedName[0].ToLower()){
					case "rotate" 				: Rotate(thisChild); 				break;
					case "animatedtexturealt" 	: AnimatedTextureAlt( thisChild ); 	break;
					case "offsettexture"		: OffsetTexture(thisChild);			break;
					case "einteraction" 		: EInteraction(thisChild); 			break;
					default						:									break;
					}
				}
			}
		}
		// All work is synchronous; the coroutine form only lets callers yield on it.
		yield break;

	}
	/// <summary>
	/// Searches the whole hierarchy, inactive objects included, and returns the first match in
	/// depth-first order, which may be the root itself.
	/// </summary>
	public GameObject FindChildByName(GameObject root, string name){
		if(root != null){
			Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>( true );
			if (componentsInChildren != null)
			{
				Transform[] array = root.GetComponentsInChildren<Transform>( true );
				foreach( Transform child in array )
				{
					if (child.name == name)
					{
						return child.gameObject;
					}
				}
			}
		}
		return null;
	}
	// rotation
	private void Rotate( Transform node ){
		string[] parsedName = node.name.Split('_');
		// The name's second token is parsed as a direction, case-insensitive. If it is missing or
		// not valid the call throws, and the node is left as it was.
		AnimationRotate.direction dir = (AnimationRotate.direction)System.Enum.Parse( typeof( AnimationRotate.direction ), parsedName[1], true );
		// The object is turned off while the component is added and configured, then turned back
		// on, so its startup runs after the axis is set.
		node.gameObject.SetActive( false );
		AnimationRotate animationRotate = node.gameObject.AddComponent<AnimationRotate>();
		animationRotate.SetRotationAxis( dir );
		node.gameObject.SetActive( true );
		if ( animationRotate )
		{
			// Split never returns null entries, so these checks never skip anything. A name with
			// too few tokens throws IndexOutOfRange instead.
			if ( parsedName[1] != null ){ animationRotate.SetSpeed( parsedName[1] );}
			if ( parsedName[2] != null ){ animationRotate.SetAxis( parsedName[2] );}
		}
	}
	//animated texture
	private void AnimatedTextureAlt( Transform node ){
		string[] parsedName = node.name.Split('_');
		AnimatedTextureAlt ATA = node.gameObject.AddComponent<AnimatedTextureAlt>();
		if ( ATA )
		{
			// The expected name format is type_columns_rows_fps_runmode; all four values must be
			// present.
			if ( parsedName[1] != null ){ ATA.SetColumns(parsedName[1]);}
			if ( parsedName[2] != null ){ ATA.SetRows(parsedName[2]);}
			if ( parsedName[3] != null ){ ATA.SetFPS(parsedName[3]);} 
			if ( parsedName[4] != null ){ ATA.SetRunMode(parsedName[4]);} 
		}
	}
	// texture offset
	private void OffsetTexture( Transform node ){
		string[] parsedName = node.name.Split('_');
		OffsetTexture OT = node.gameObject.AddComponent<OffsetTexture>();
		if ( OT )
		{
			if ( parsedName[1] != null ){ OT.SetSpeed( parsedName[1] );}
		}
	}
	// environmental interaction
	private void EInteraction( Transform node ){
		
		
		string[] parsedName = node.name.Split('_');
		// A "vrbutton" child, if present, receives the button; otherwise the node itself does. The
		// MonoBehaviour created with new on the next line is always replaced.
		Transform vrControlTransform = node.FindChild("vrbutton");
		Transform mwControlTransform = node.FindChild("mwbutton");
		VRButton vrButton = new VRButton();
		if(vrControlTransform != null){
			vrButton = node.FindChild("vrbutton").gameObject.AddComponent<VRButton>(); 
		}
		else{
			vrButton = node.gameObject.AddComponent<VRButton>(); 
		}
		
		if(mwControlTransform != null){
			vrButton.SetMWCollider(mwControlTransform.gameObject);
		}
		EnvironmentInteraction eI = node.gameObject.AddComponent<EnvironmentInteraction>();
		eI.SetEnviroTrigger(vrButton);
		
		if(node.GetComponent<Animator>() != null){
			eI.AddAnimator(node.GetComponent<Animator>());
		}
		
		if(vrButton.gameObject.GetComponent<Animator>() != null){
			eI.AddAnimator(vrButton.gameObject.GetComponent<Animator>());
		}
		// The third token chooses which list is filled; the second token is not read. Names with
		// fewer than three tokens throw here.
		if ( parsedName[2] != null )
		{
			switch( parsedName[2] )
			{
			case "triggeredgui":
				// Adds the named child's Animator before the null check below, so a missing child
				// throws at this point.
				eI.AddAnimator(node.FindChild(parsedName[3]).GetComponent<Animator>());
				if(parsedName[3] != null)
				{
					GUIAnimation guiAnim = node.FindChild(parsedName[3]).gameObject.AddComponent<GUIAnimation>();
					eI.AddGuiAnimator(guiAnim);
					for(int i = 0; i <= guiAnim.transform.childCount-1; i++){
						AnimationItem animationItemTemp = guiAnim.transform.GetChild(i).gameObject.AddComponent<AnimationItem>();
						// Each child of the GUI object must be named animation_time_speed. Floats
						// are parsed with the invariant culture.
						string[] parsedTempName = animationItemTemp.gameObject.name.Split('_');
						if(parsedTempName[0] != null){
							animationItemTemp.animationToTrigger = (AnimationItem.AnimationNames)System.Enum.Parse(typeof(AnimationItem.AnimationNames), parsedTempName[0], true);
						}
						if(parsedTempName[1] != null){
							animationItemTemp.timeToTrigger = float.Parse(parsedTempName[1], System.Globalization.CultureInfo.InvariantCulture);
						}
						if(parsedTempName[2] != null){
							animationItemTemp.speed = float.Parse(parsedTempName[2], System.Globalization.CultureInfo.InvariantCulture);
						}
					}
				}
				break;
			case "triggeredparticles":
				break;
			case "triggeredanimators":
				if(parsedName[3] != null){
					if(parsedName[3] == "self"){
						// "self" picks up the node's Animator again; it was already added above,
						// so it ends up in the list twice.
						if(node.GetComponent<Animator>() != null){
							eI.AddAnimator(node.GetComponent<Animator>());
						}
					} else {
						if(node.FindChild(parsedName[3]).GetComponent<Animator>() != null){
							eI.AddAnimator(node.FindChild(parsedName[3]).GetComponent<Animator>());
						}
					}
				}
				break;
			case "triggeredlights":
				Light[] lights = node.GetComponentsInChildren<Light>();
				foreach(Light light in lights){
					eI.AddLight(light);
				}
				break;
			case "triggeredaudio":
				AudioSource[] audio = node.GetComponentsInChildren<AudioSource>();
				foreach(AudioSource thisAudio in audio){
					eI.AddAudio(thisAudio);
				}
				break;
			case "triggeredmaterials":
				if(parsedName[3] != null){
					EnvironmentInteraction.EnviroMaterialSwitch materialSwitchTemp = new EnvironmentInteraction.EnviroMaterialSwitch();
					// The child objects "on", "off" and "mesh" must exist; a missing child throws.
					materialSwitchTemp.AddOnMaterial(node.FindChild("on").GetComponent<Material>());
					materialSwitchTemp.AddOffMaterial(node.FindChild("off").GetComponent<Material>());
					materialSwitchTemp.AddMesh(node.FindChild("mesh").GetComponent<MeshRenderer>());
					eI.AddMaterial(materialSwitchTemp);
				}
				break;
			case "triggeredvisible":
				GameObject[] gameObjects = node.GetComponentsInChildren<GameObject>();
				foreach(GameObject go in gameObjects){
					eI.AddVisible(go);
				}
				break;
			}
		}
		else
		{
			Debug.Log( "EInteraction has no argument or it could not be parsed properly" );
		}
	}
	#endregion Scripted animation meta
}
