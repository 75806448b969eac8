// Stand-in for UnityEngine.Audio's mixer snapshots: transitions mix nothing.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
