/*
 * Redux action carrying the requested crowd-sound on/off value for AudioMixerState.
 */
using Redux;
namespace TaldeVik.States.AudioMixerActions
{
    public class SetCrowdSoundActive : Action
    {
        public bool CrowdSoundActive;
        public SetCrowdSoundActive(bool _crowdSoundActive)
        {
            CrowdSoundActive = _crowdSoundActive;
        }

    }
}
