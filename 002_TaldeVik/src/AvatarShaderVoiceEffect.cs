/*
 * Turns one user's voice samples into a per-frame shader level. A static voice event feeds
 * matching samples into a list. A persistent coroutine averages the newest entries and passes the
 * scaled average to AvatarShaderController. Init must run first to subscribe and start the loop,
 * and OnDestroy unsubscribes.
 */
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Multiplayer.Voice;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarShaderVoiceEffect : Coroutiner
{
    private string userID;
    
    private bool receivedSample;

    [SerializeField]
    private int averageSampleSize = 32;
    [SerializeField]
    private float effectMultiplier = 10f;
    private List<float> samples = new List<float>();
    public void Init(string userID, AvatarShaderController shaderController)
    {
        this.userID = userID;

        LivatarPhotonVoiceController.newVoiceSample += HandleNewVoiceSample;
        
        StartPersistentCoroutine(UpdateCoroutine(shaderController));
    }

    public void OnDestroy()
    {
        LivatarPhotonVoiceController.newVoiceSample -= HandleNewVoiceSample;
    }

    /// <summary>
    /// The event fires for every player's voice, so samples whose user ID differs from the one
    /// given to Init are ignored.
    /// </summary>
    private void HandleNewVoiceSample(float value, PhotonPlayer user)
    {
        if (user.UserId == userID)
        {
            receivedSample = true;
            samples.Add(Mathf.Abs(value));
        }
    }

    private IEnumerator UpdateCoroutine(AvatarShaderController shaderController)
    {
        while (true)
        {
            // A frame with no matching sample adds a zero, so the average falls back toward
            // silence once the user stops talking.
            if (!receivedSample)
            {
                samples.Add(0);
            }

            receivedSample = false;
            // Trims the oldest entries so that at most averageSampleSize remain; with 32, a 33rd
            // entry drops the first.
            while (samples.Count > averageSampleSize)
            {
                samples.RemoveAt(0);
            }

            float average = 0;

            foreach (var sample in samples)
            {
                average += sample;
            }

            // The list always holds at least one entry here. For example, samples 0.2 and 0.4
            // average to 0.3, which the default multiplier of 10 turns into a level of 3.
            average = average / samples.Count;
            
            shaderController.SetVoiceLevel(average * effectMultiplier);
            
            yield return null;
        }
    }
}
