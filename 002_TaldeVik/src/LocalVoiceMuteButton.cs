/*
 * Shows a toggle for the local user's microphone. Each Receive call re-reads the mute flag from
 * VoiceManager and the microphone permission, shows the muted or unmuted object, and rebinds the
 * button so a click flips the state. The incoming VoiceStatus argument is not read, so the display
 * follows VoiceManager's current value.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placed on a mute button to act as a receiver of a local user's voice state.
/// </summary>
public class LocalVoiceMuteButton : MonoBehaviour, TaldeVik.Customization.IReceiver<VoiceStatus>
{
    [SerializeField] private Button _button;
    [SerializeField] [Tooltip("The object to show when the user is muted")] private GameObject _mutedStateObject = null;
    [SerializeField] [Tooltip("The object to show when the user is unmuted")] private GameObject _unmutedStateObject = null;

    public void Receive(VoiceStatus voiceStatus)
    {
        var isMutedFinal = VoiceManager.GetMutedMy();
        bool hasPermission = (AudioPermissionChecker.GetAudioPermissionState() == AudioPermissionChecker.PermissionState.Authorized);
        // Without authorized audio permission the button shows as muted even when the user is
        // unmuted, so a click calls SetMuteMy(false).
        if (isMutedFinal || !hasPermission)
        {
            SetToMutedState();
        }
        else
        {
            SetToUnmutedState();
        }
    }

    private void SetToMutedState()
    {
        this._unmutedStateObject.SetActive(false);
        this._mutedStateObject.SetActive(true);
        this._button.interactable = true;
        // Listeners are removed before one is added, so repeated Receive calls leave exactly one
        // click handler.
        this._button.onClick.RemoveAllListeners();
        this._button.onClick.AddListener(() =>
        {
            VoiceManager.SetMuteMy(false);
        });
    }

    private void SetToUnmutedState()
    {
        this._mutedStateObject.SetActive(false);
        this._unmutedStateObject.SetActive(true);
        this._button.interactable = true;
        this._button.onClick.RemoveAllListeners();
        this._button.onClick.AddListener(() =>
        {
            VoiceManager.SetMuteMy(true);
        });
    }

    private void Clear()
    {
        this._mutedStateObject.SetActive(false);
        this._unmutedStateObject.SetActive(false);
    }
}
