/*
 * Holds the media player volume as a reactive property, starting at 0.5. It wires the
 * SetMediaPlayerVolume action to the reducer that writes that property, so subscribers such as
 * VolumeButtonSprite see each change. Dispose releases the property before the base disposal.
 */
using System.Collections.Generic;
using TaldeVik.States.MediaPlayerActions;
using Redux;
using UniRx;

namespace TaldeVik.States
{
    public class MediaPlayerState : State<MediaPlayerState>
    {
        public ReactiveProperty<float> MediaPlayerVolume = new ReactiveProperty<float>(0.5f);

        public override void Dispose()
        {
            MediaPlayerVolume.Dispose();
            base.Dispose();
        }

        protected override List<IReducer<MediaPlayerState>> GetReducers()
        {
            var reducers = new List<IReducer<MediaPlayerState>>();

            reducers.Add(ReducerUtils<MediaPlayerState>.GenerateReducer(
                new ActionReducer<MediaPlayerState, SetMediaPlayerVolume>(MediaPlayerStateReducers
                    .SetMediaPlayerVolumeReducer)
            ));

            return reducers;
        }

    }
}
