using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Environment interaction.
/// When a trigger is triggered object in its lists will do something.
/// </summary>
public class EnvironmentInteraction : MonoBehaviour {		
	[SerializeField] private VRButton enviroTrigger;
	[SerializeField] private List<GameObject> enviroListeners = new List<GameObject>();
	private HoverDetector enviroHover;
	private HoverDetector.HoverDetectorParams hoverParams;
	
	#region Animation Arrays
	//GUI
	[SerializeField] private List<GUIAnimation> triggeredGUI = new List<GUIAnimation>();
	
	//Particles
	[SerializeField] private List<ParticleSystem> triggeredParticles = new List<ParticleSystem>();
	
	//Animators
	[SerializeField] private List<Animator> triggeredAnimators = new List<Animator>();
	
	//Lights
	[SerializeField] private List<Light> triggeredLights = new List<Light>();

	//Audio
	[SerializeField] private List<AudioSource> triggeredAudio = new List<AudioSource>();
	
	//Materials
	[SerializeField] private List<EnviroMaterialSwitch> triggeredMaterials = new List<EnviroMaterialSwitch>();
	
	//Visibility
	[SerializeField] private List<GameObject> triggeredVisible = new List<GameObject>();
	#endregion
	
	#region Enums
	/// <summary>
	/// Swaps one slot of a renderer's materials between the on and off materials. materialToSwitch
	/// is 1-based, so a value of 1 means index 0.
	/// </summary>
	[Serializable] public class EnviroMaterialSwitch {
		[SerializeField] private Material onMaterial;
		[SerializeField] private Material offMaterial;
		[SerializeField] private MeshRenderer mesh;
		[SerializeField] private int materialToSwitch = 1;
		
		public void SwitchOn(){
			if(mesh != null && onMaterial != null){
				// The renderer's materials property returns a copy, so the edited array has to be
				// assigned back.
				var materialArray = mesh.materials;
				// A slot that is empty keeps its null; an index below 1 or beyond the material
				// count throws.
				if(materialArray[materialToSwitch-1] != null){
					materialArray[materialToSwitch-1] = onMaterial;
				}
				mesh.materials = materialArray;
			}
		}
		
		public void SwitchOff(){
			if(mesh != null){
				var materialArray = mesh.materials;
				if(materialArray[materialToSwitch-1] != null){
					// Unlike SwitchOn, a null offMaterial is written into the slot as it is.
					materialArray[materialToSwitch-1] = offMaterial;
				}
				mesh.materials = materialArray;
			}
		}
		
		public void AddOnMaterial(Material node){
			onMaterial = node;
		}
		public void AddOffMaterial(Material node){
			offMaterial = node;
		}
		public void AddMesh(MeshRenderer node){
			mesh = node;
		}
	}
	#endregion
	
	
	public void SetEnviroTrigger(VRButton vrButton){
		enviroTrigger = vrButton;
	}
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
    void Update()
    {
    }
	
	public void Init(){
		// enviroTrigger must be assigned before Init runs; that happens through the inspector or
		// SetEnviroTrigger, which must be called before Start.
		enviroTrigger.Init(EnviroHoverStart); 
		enviroHover = new HoverDetector ();
		hoverParams = new HoverDetector.HoverDetectorParams();
		// The trigger's own object goes at index 0, followed by the listeners in order; for
		// example, 2 listeners give an array of length 3.
		GameObject[] enviroArrayTemp = new GameObject[enviroListeners.Count + 1];
		enviroArrayTemp[0] = enviroTrigger.gameObject;
		for(int i = 1; i <= enviroListeners.Count; i++){
			enviroArrayTemp[i] = enviroListeners[i-1];
		}
		hoverParams.listeners = enviroArrayTemp;
		hoverParams.xRayCollider = false;
		enviroHover.Init (hoverParams);
		// Hover start can come both from the button's callback and from the detector, so handlers
		// may run more than once.
		enviroHover.onHoverStart += EnviroHoverStart;
		enviroHover.onHoverEnd 	 += EnviroHoverEnd;
		// Resetting everything to the off state here means the scene starts out matching the state
		// after a hover ends.
		EnviroHoverInit();
	}
	
	private void EnviroHoverInit(){
		// turn off materials
		foreach(EnviroMaterialSwitch materialTemp in triggeredMaterials){
			if(materialTemp != null){
				materialTemp.SwitchOff();
			}
		}
		
		// turn off audio
		foreach(AudioSource audioSource in triggeredAudio){
			if(audioSource != null){
				// Clearing playOnAwake only affects later activations; a source that has already
				// started is stopped on the next line.
				audioSource.playOnAwake = false;
				audioSource.Stop();
			}
		}
		
		// turn off animation triggers
		foreach(Animator animator in triggeredAnimators){
			if(animator != null){
				animator.SetBool("Hover", false);
			}
		}
		// stop particles
		foreach(ParticleSystem particleSystem in triggeredParticles){
			if(particleSystem != null){
				particleSystem.Stop();
			}
		}
		// turn off lights
		foreach(Light light in triggeredLights){
			if(light != null){
				light.enabled = false;
			}
		}
		foreach(GameObject go in triggeredVisible){
			if(go != null){
				go.SetActive(false);
			}
		}

	}
	
	public void EnviroHoverStart(){
		// trigger gui
		foreach(GUIAnimation gui in triggeredGUI){
			if(gui != null){
				gui.On();
			}
		}
		
		foreach(GameObject go in triggeredVisible){
			if(go != null){
				go.SetActive(true);
			}
		}
		// turn on materials
		foreach(EnviroMaterialSwitch materialTemp in triggeredMaterials){
			if(materialTemp != null){
				materialTemp.SwitchOn();
			}
		}
		// turn on audio
		foreach(AudioSource audioSource in triggeredAudio){
			if(audioSource != null){
				audioSource.Play();
			}
		}
		// turn on animation trigger
		foreach(Animator animator in triggeredAnimators){
			if(animator != null){
				// The trigger and the bool are both set so controllers built on either one
				// respond.
				animator.SetTrigger("HoverOn");
				animator.SetBool("Hover", true);
			}
		}
		// turn on particles
		foreach(ParticleSystem particleSystem in triggeredParticles){
			if(particleSystem != null){
				particleSystem.Play(true);
			}
		}
		// turn on lights
		foreach(Light light in triggeredLights){
			if(light != null){
				light.enabled = true;
			}
		}
	}
	
	public void EnviroHoverEnd(){
		// trigger gui
		foreach(GUIAnimation gui in triggeredGUI){
			if(gui != null){
				gui.Off();
			}
		}
		// turn off audio
		foreach(AudioSource audioSource in triggeredAudio){
			if(audioSource != null){
				audioSource.Stop();
			}
		}
		// turn off materials
		foreach(EnviroMaterialSwitch materialTemp in triggeredMaterials){
			if(materialTemp != null){
				materialTemp.SwitchOff();
			}
		}
		// turn off animation trigger
		foreach(Animator animator in triggeredAnimators){
			if(animator != null){
				animator.SetBool("Hover", false);
				// Order mirrors hover start: the bool is cleared, then the one-shot off trigger
				// fires.
				animator.SetTrigger("HoverOff");
			}
		}
		// stop particles
		foreach(ParticleSystem particleSystem in triggeredParticles){
			if(particleSystem != null){
				particleSystem.Stop();
			}
		}
		// turn off lights
		foreach(Light light in triggeredLights){
			if(light != null){
				light.enabled = false;
			}
		}
		
		foreach(GameObject go in triggeredVisible){
			if(go != null){
				go.SetActive(false);
			}
		}
	}
	
	#region Add methods
	/// <summary>
	/// Listeners added after Init are not passed to the hover detector.
	/// </summary>
	public void AddListener(GameObject node){
		enviroListeners.Add(node);
	}
	//gui
	public void AddGuiAnimator(GUIAnimation node){
		triggeredGUI.Add(node);
	}
	//particles
	public void AddParticle(ParticleSystem node){
		triggeredParticles.Add(node);
	}
	//animators
	public void AddAnimator(Animator node){
		triggeredAnimators.Add(node);
	}
	//lights
	public void AddLight(Light node){
		triggeredLights.Add(node);
	}
	//audio
	public void AddAudio(AudioSource node){
		triggeredAudio.Add(node);
	}
	//materials
	public void AddMaterial(EnviroMaterialSwitch node){
		triggeredMaterials.Add(node);
	}
	//visibility
	public void AddVisible(GameObject node){
		triggeredVisible.Add(node);
	}

	#endregion Add methods
}
