/*
 * Scales an avatar's mouth mask with one player's voice volume. Samples broadcast by
 * LivatarPhotonVoiceController are filtered to the player passed to Init. A persistent coroutine
 * grows the mask with the latest volume and shrinks it to nothing within a second after samples
 * stop. The mouth image is counter-scaled so it keeps its apparent size.
 */
using System.Collections;
using UnityEngine;
using TaldeVik.Multiplayer.Voice;

public class LivatarLipSyncEffect : Coroutiner
{
    [SerializeField]
    private Transform mouthMask, mouthImage;

    private float lastSampleTime;
    private float currentVolume;
    private PhotonPlayer player;

    public void Init(PhotonPlayer player)
    {
        this.player = player;
    }

    void Start()
    {
        StartPersistentCoroutine(VOIPEffectCoroutine());
        LivatarPhotonVoiceController.newVoiceSample += HandleNewVoiceSample;
    }

    private void OnDestroy()
    {
        LivatarPhotonVoiceController.newVoiceSample -= HandleNewVoiceSample;
    }

    void HandleNewVoiceSample(float volume, PhotonPlayer otherPlayer)
    {
        // Samples from every other player are ignored.
        if (this.player == otherPlayer)
        {
            currentVolume = volume;
            lastSampleTime = Time.realtimeSinceStartup;
        }
    }

    IEnumerator VOIPEffectCoroutine()
    {
        float maxVolume = 15f; //How the server's gain settings are hardcoded at the moment.
        float shrinkTime = 1f;
        Vector3 minScale = Vector3.zero;
        Vector3 maxScale = 100 * Vector3.one;

        while (true)
        {
            // Example: a fresh sample of 7.5 against a maximum of 15 targets scale 50; half a
            // second later the target has fallen to 25.
            if (Time.realtimeSinceStartup < lastSampleTime + shrinkTime)
            {
                mouthMask.gameObject.SetActive(true);
                float scaleLerp = Mathf.Lerp(currentVolume / maxVolume, 0, (Time.realtimeSinceStartup - lastSampleTime) / shrinkTime);

                Vector3 scale = Vector3.Lerp(minScale, maxScale, scaleLerp);
                // The mask eases toward the target at 5 × realDeltaTime rather than jumping.
                mouthMask.localScale = Vector3.Lerp(mouthMask.localScale, scale, 5 * realDeltaTime);
            }
            else
            {
                mouthMask.localScale = Vector3.Lerp(mouthMask.localScale, Vector3.zero, 5 * realDeltaTime);
            }

            //We're making sure the mouth animation counters the scaling of the mask.
            float usedMouthScale = 1 / Mathf.Max(mouthMask.localScale.x, 0.00001f);
            // The 0.00001 floor keeps the inverse finite when the mask has shrunk to zero.
            mouthImage.localScale = Vector3.one * usedMouthScale;
            yield return null;
        }
    }
}
