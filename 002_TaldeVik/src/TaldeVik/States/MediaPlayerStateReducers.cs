/*
 * Reducer that writes the action's volume into the state's reactive property in place and returns
 * the same state object, so subscribers are notified through that property.
 */
using TaldeVik.States;
using TaldeVik.States.MediaPlayerActions;

namespace TaldeVik.States
{
    public static class MediaPlayerStateReducers
    {
        public static MediaPlayerState SetMediaPlayerVolumeReducer(MediaPlayerState state,
            MediaPlayerActions.SetMediaPlayerVolume action)
        {
            state.MediaPlayerVolume.Value = action.MediaPlayerVolume;
            return state;
        }
    }
}
