/*
 * Shows a mute toggle for one remote user. Receive asks VoiceManager.GetOtherUserMuted, which
 * combines the remote status with the local mute list, to pick the muted or unmuted look. Each
 * look rebinds the button to the opposite action for that userId. When the passed VoiceStatus says
 * muted, the disabled look replaces it and the button stops responding. Clear hides every object
 * and makes the button inert.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placed on a mute button to act as a receiver of another user's voice state.
/// </summary>
public class OtherUserVoiceMuteButton : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] [Tooltip("The object to show when the user is muted")] private GameObject _mutedStateObject = null;
    [SerializeField] [Tooltip("The object to show when the user is unmuted")] private GameObject _unmutedStateObject = null;
    [SerializeField] [Tooltip("The object to show when mute or unmute cannot be applied to this user")] private GameObject _disabledStateObject = null;

    public void Receive(VoiceStatus voiceStatus, string userId)
    {
        var isMutedFinal = VoiceManager.GetOtherUserMuted(userId);
        if (isMutedFinal)
        {
            SetToMutedState(userId);
        }
        else
        {
            SetToUnmutedState(userId);
        }

        // This runs after the muted or unmuted branch and overrides it. A user whose own status is
        // muted gets a non-interactable button with no listeners, whatever the local mute list
        // says.
        if (voiceStatus.isMuted)
        {
            SetToDisabledState();
        }
    }

    private void SetToMutedState(string userId)
    {
        this._unmutedStateObject.SetActive(false);
        this._disabledStateObject.SetActive(false);
        this._mutedStateObject.SetActive(true);
        this._button.interactable = true;
        this._button.onClick.RemoveAllListeners();
        // The lambda captures userId, so each rebind acts on the user from the latest Receive
        // call.
        this._button.onClick.AddListener(() =>
        {
            VoiceManager.UnmuteOtherUser(userId);
        });
    }

    private void SetToUnmutedState(string userId)
    {
        this._mutedStateObject.SetActive(false);
        this._disabledStateObject.SetActive(false);
        this._unmutedStateObject.SetActive(true);
        this._button.interactable = true;
        this._button.onClick.RemoveAllListeners();
        this._button.onClick.AddListener(() =>
        {
            VoiceManager.MuteOtherUser(userId);
        });
    }


    private void SetToDisabledState()
    {
        this._mutedStateObject.SetActive(false);
        this._unmutedStateObject.SetActive(false);
        this._disabledStateObject.SetActive(true);
        this._button.interactable = false;
        this._button.onClick.RemoveAllListeners();
    }

    public void Clear()
    {
        this._mutedStateObject.SetActive(false);
        this._unmutedStateObject.SetActive(false);
        this._disabledStateObject.SetActive(false);
        this._button.interactable = false;
        this._button.onClick.RemoveAllListeners();
    }
}
