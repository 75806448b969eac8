/*
 * Switches the audio mixer between a crowd-off snapshot and a crowd-on snapshot, blending over
 * fadeTime seconds each time either public method is called.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CrowdSoundController : MonoBehaviour
{
    [SerializeField]
    private AudioMixerSnapshot offCrowdSound;
    [SerializeField]
    private AudioMixerSnapshot onCrowdSound;
	[SerializeField]
	private float fadeTime = 0.2f;
    public void MuteCrowdSound()
    {
        this.offCrowdSound.TransitionTo(this.fadeTime);
    }

    public void PlayCrowdSound()
    {
        this.onCrowdSound.TransitionTo(this.fadeTime);
    }
}
