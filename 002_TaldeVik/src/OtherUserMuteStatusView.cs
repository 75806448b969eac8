using UnityEngine;

/// <summary>
/// Placed on a mute button to act as a receiver of another user's voice state.
/// </summary>
public class OtherUserMuteStatusView : MonoBehaviour
{
    [SerializeField] [Tooltip("The object to show when the user is muted regularly")] private GameObject _regularMutedStatusObject = null;

    public void Receive(VoiceStatus voiceStatus, string userId)
    {
        var isMutedFinal = VoiceManager.GetOtherUserMuted(userId);
        if (isMutedFinal)
        {
            SetToRegularMutedState();
        }
        else
        {
            SetToNotMutedState();
        }
    }

    private void SetToRegularMutedState()
    {
        this._regularMutedStatusObject.SetActive(true);
    }

    private void SetToNotMutedState()
    {
        this._regularMutedStatusObject.SetActive(false);
    }
}
