/*
 * Animates one player's profile icon. Init registers the icon with ProfileIconManager to get its
 * name and picture. It then starts an endless ripple pulse and, when a voice image is set, a
 * voice-volume effect. Voice samples arrive through LivatarPhotonVoiceController.newVoiceSample.
 * Only samples for the represented player update currentVolume and lastSampleTime, which the voice
 * coroutine reads every frame. Both effects use realtimeSinceStartup, so Time.timeScale does not
 * slow them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ProfileIconUI : Coroutiner
{
    [SerializeField]
    Image rippleImage;

    [SerializeField]
    Image voipImage;

    public Image iconImage;
    public Text nameText;

    float currentVolume;
    float lastSampleTime;
    PhotonPlayer representedPlayer;

    public void Init(PhotonPlayer representedPlayer)
    {
        this.representedPlayer = representedPlayer;

        ProfileIconManager.instance.RegisterNewOrphanedUI(representedPlayer, this);

        if (rippleImage != null)
        {
            StartPersistentCoroutine(RippleCoroutine());
        }

        if (voipImage != null)
        {
            LivatarPhotonVoiceController.newVoiceSample += HandleNewVoiceSample;
            StartPersistentCoroutine(VOIPEffectCoroutine());
        }
    }

    void OnDestroy()
    {
        // Removing a handler that Init never added from the event does nothing, so this is fine
        // when there is no voice image.
        LivatarPhotonVoiceController.newVoiceSample -= HandleNewVoiceSample;
    }

    void HandleNewVoiceSample(float volume, PhotonPlayer player)
    {
        if(player == representedPlayer)
        {
            currentVolume = volume;
            lastSampleTime = Time.realtimeSinceStartup;
        }
    }

    IEnumerator RippleCoroutine()
    {
        float rippleStartTime = Time.realtimeSinceStartup;
        Vector3 startRippleScale = 1f * Vector3.one;
        Vector3 endRippleScale = 1.5f * Vector3.one;

        while (true)
        {
            // Each cycle lasts 2 seconds. In the first second the ripple grows from scale 1 to 1.5
            // while its alpha falls from 1 to 0; half a second in, scale is 1.25 and alpha 0.5. It
            // then stays invisible for the second second.
            while (Time.realtimeSinceStartup < (1f + rippleStartTime))
            {
                var lerp = (Time.realtimeSinceStartup - rippleStartTime) / 1f;
                rippleImage.transform.localScale = Vector3.Lerp(startRippleScale, endRippleScale, lerp);
                rippleImage.canvasRenderer.SetAlpha(1 - lerp);
                yield return null;
            }

            rippleImage.canvasRenderer.SetAlpha(0);
            while (Time.realtimeSinceStartup < (2f + rippleStartTime))
            {
                yield return null;
            }

            rippleStartTime = Time.realtimeSinceStartup;
        }
    }

    IEnumerator VOIPEffectCoroutine()
    {
        float maxVolume = 15;
        float shrinkTime = 1;
        Vector3 minScale = 1f * Vector3.one;
        Vector3 maxScale = 15f * Vector3.one;

        while (true)
        {
            // The voice image counts as active for shrinkTime (1 second) after the most recent
            // sample.
            if(Time.realtimeSinceStartup < (lastSampleTime + shrinkTime))
            {
                voipImage.gameObject.SetActive(true);

                // The target starts at volume / 15 of the way from scale 1 to scale 15 and falls
                // to 0 over that second. For example, volume 7.5 sampled 0.5 s ago gives 0.25,
                // which is scale 4.5. Mathf.Lerp clamps its t, so volumes above 15 cap at scale
                // 15.
                var scaleLerp = Mathf.Lerp(currentVolume / maxVolume, 0, (Time.realtimeSinceStartup - lastSampleTime) / shrinkTime);
                var scale = Vector3.Lerp(minScale, maxScale, scaleLerp);
                // Scale and alpha ease toward their targets at a rate of 5 per second, rather than
                // jumping to them.
                voipImage.transform.localScale = Vector3.Lerp(voipImage.transform.localScale, scale, 5 * realDeltaTime);
                voipImage.canvasRenderer.SetAlpha(Mathf.Lerp(voipImage.canvasRenderer.GetAlpha(), 1, 5 * realDeltaTime));
            }
            else
            {
                // After the second has passed, only the alpha fades toward 0; the object stays
                // active.
                voipImage.canvasRenderer.SetAlpha(Mathf.Lerp(voipImage.canvasRenderer.GetAlpha(), 0, 5 * realDeltaTime));
            }

            yield return null;
        }
    }
}
