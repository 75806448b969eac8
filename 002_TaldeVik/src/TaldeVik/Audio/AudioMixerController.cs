/*
 * Switches the audio mixer between crowd-on and crowd-off snapshots whenever the shared
 * AudioMixerState's CrowdSoundActive value changes. Each transition blends over fadeTime seconds.
 */
using TaldeVik.States;
using LorraRex;
using UnityEngine.Audio;
using Redux;
using UniRx;
using UnityEngine;
using System;
using Zenject;

namespace TaldeVik.Audio {
    public class AudioMixerController : MonoBehaviour
    {
	    [SerializeField]
	    AudioMixerSnapshot offCrowdSound;

	    [SerializeField]
	    AudioMixerSnapshot onCrowdSound;

        [Inject]
        private Store store;

        [Inject]
        private AudioMixerState audioMixerState;

        [SerializeField]
        private float fadeTime = 0.2f;

        void Start()
        {
            // The reactive property replays its current value on subscribe, so the matching
            // snapshot (off by default) is applied at Start.
            audioMixerState.CrowdSoundActive
                .TakeUntilDestroy(this)
                .Where(crowdActive => crowdActive)
                .Subscribe(_ =>
                {
                    onCrowdSound.TransitionTo(fadeTime);
                });

            audioMixerState.CrowdSoundActive
                .TakeUntilDestroy(this)
                .Where(crowdActive => crowdActive == false)
                .Subscribe(_=>
                {
                    offCrowdSound.TransitionTo(fadeTime);
                });
        }
    }
}
