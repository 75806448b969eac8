/*
 * Turns each batch of voice samples from the attached speaker into one volume value and broadcasts
 * it, with the view's owner, on a static event that LivatarLipSyncEffect filters by player.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PhotonVoiceSpeaker), typeof(PhotonView), typeof(AudioSource))]
public class LivatarPhotonVoiceController : MonoBehaviour
{
    private PhotonVoiceSpeaker speaker;
    private PhotonView photonView;
    private AudioSource audioSource;
    public static event Action<float, PhotonPlayer> newVoiceSample;

    private void Awake()
    {
        speaker = GetComponent<PhotonVoiceSpeaker>();
        photonView = GetComponent<PhotonView>();
        audioSource = GetComponent<AudioSource>();
        speaker.newVoiceSample += HandleNewVoiceSample;
    }
    private void OnDestroy()
    {
        speaker.newVoiceSample -= HandleNewVoiceSample;
    }

    void HandleNewVoiceSample(float[] samples)
    {
        if (newVoiceSample != null)
        {
            // One sample is picked rather than averaged: timeSamples 1000 with 256 samples gives
            // index 232.
            float averageVolume = samples[audioSource.timeSamples % samples.Length];
            newVoiceSample(averageVolume, photonView.owner);
        }
    }
}
