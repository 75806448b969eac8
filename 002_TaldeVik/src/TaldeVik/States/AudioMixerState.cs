/*
 * Holds audio mixer state for the Redux store. Its only reducer copies SetCrowdSoundActive's flag
 * into the CrowdSoundActive reactive property.
 */
using System.Collections.Generic;
using TaldeVik.States.AudioMixerActions;
using Redux;
using UniRx;
using Zenject;

namespace TaldeVik.States
{
    public static class AudioMixerStateReducers
    {
        public static AudioMixerState SetCrowdSoundActiveReducer(AudioMixerState state, SetCrowdSoundActive action)
        {
            // Mutates the existing property and returns the same instance, so subscribers such as
            // AudioMixerController react directly; setting an unchanged value sends no
            // notification.
            state.CrowdSoundActive.Value = action.CrowdSoundActive;
            return state;
        }
    }

    public class AudioMixerState : State<AudioMixerState>
    {
        public BoolReactiveProperty CrowdSoundActive = new BoolReactiveProperty(false);

        protected override List<IReducer<AudioMixerState>> GetReducers()
        {
            List<IReducer<AudioMixerState>> reducers = new List<IReducer<AudioMixerState>>();
            reducers.Add(
                ReducerUtils<AudioMixerState>.GenerateReducer<SetCrowdSoundActive>(AudioMixerStateReducers
                    .SetCrowdSoundActiveReducer)
            );

            return reducers;
        }

        public override void Dispose()
        {
            // Completes the property's subscribers before the base state is disposed.
            CrowdSoundActive.Dispose();
            base.Dispose();
        }
    }
}
