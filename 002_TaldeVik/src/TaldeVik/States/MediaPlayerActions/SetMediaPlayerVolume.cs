/*
 * Redux action that carries a new media player volume for MediaPlayerStateReducers to store.
 */
namespace TaldeVik.States.MediaPlayerActions
{
    public class SetMediaPlayerVolume : Redux.Action
    {
        public float MediaPlayerVolume;

        public SetMediaPlayerVolume(float _volume)
        {
            MediaPlayerVolume = _volume;
        }
    }
}
