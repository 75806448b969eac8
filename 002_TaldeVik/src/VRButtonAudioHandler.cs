/*
 * Plays the hover and click sounds through the button's AudioSource. Both clips are loaded from
 * Resources on first use and cached in static fields, so every button shares a single load.
 */
using UnityEngine;

[DisallowMultipleComponent, RequireComponent(typeof(VRButton)), RequireComponent(typeof(AudioSource))]
public class VRButtonAudioHandler : MonoBehaviour {
	static AudioClip clickSound;
	static AudioClip hoverSound;
	AudioSource audioSource;

	void Awake() {
		audioSource = GetComponent<AudioSource>();
		audioSource.enabled = true;
		audioSource.playOnAwake = false;
	}

	public void PlayHoverSound() {
		if(hoverSound == null) {
			hoverSound = (AudioClip)Resources.Load("Audio/UI/UI Hover");
		}

		audioSource.clip = hoverSound;
		// Play is skipped when the source is disabled; the clip is still assigned.
		if(audioSource.enabled) {
			audioSource.Play();
		}
	}

	public void PlayClickSound() {
		if(clickSound == null) {
			clickSound = (AudioClip)Resources.Load("Audio/UI/UI Click");
		}

		audioSource.clip = clickSound;
		if(audioSource.enabled) {
			audioSource.Play();
		}
	}
}
