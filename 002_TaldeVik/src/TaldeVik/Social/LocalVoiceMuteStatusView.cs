using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Social
{
    /// <summary>
    /// Placed on a mute button to act as a receiver of a local user's voice state.
    /// </summary>
    public class LocalVoiceMuteStatusView : MonoBehaviour, TaldeVik.Customization.IReceiver<VoiceStatus>
    {
        [SerializeField] [Tooltip("The object to show when the user is muted regularly")] private GameObject _regularMutedStatusObject = null;

        public void Receive(VoiceStatus voiceStatus)
        {
            if (VoiceManager.GetMutedMy())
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
}
