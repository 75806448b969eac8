/*
 * Carries the single mute flag that is shared and broadcast for each user.
 */
using UnityEngine;

public class VoiceStatus
{
    public bool isMuted;
    public VoiceStatus(bool isMuted)
    {
        this.isMuted = isMuted;
    }
}
