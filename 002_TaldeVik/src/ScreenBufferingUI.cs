/*
 * Shows a loading symbol and turns crowd sound on while the injected media player buffers. Both
 * are turned off again when playback starts, finishes, stops buffering or closes. Events are
 * handled only while this object's parent is active in the hierarchy, and the subscription ends
 * when this component is destroyed.
 */
using TaldeVik.States;
using AudioMixerActions = TaldeVik.States.AudioMixerActions;
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using Zenject;

public class ScreenBufferingUI : MonoBehaviour
{
	#region GameObject References
	[SerializeField]
	private GameObject loadingSymbol;
	#endregion

	#region Zenject Declarations
	[Inject]
	private MediaPlayer moviePlayer;
	[Inject]
	private Redux.Store store;
	[Inject]
	private TaldeVik.States.AudioMixerState audioMixerState;
	#endregion

	#region Private Members
	private bool isPovChanged;
	#endregion

	void Start()
	{
		moviePlayer.Events
			.AsObservable()
			.TakeUntilDestroy(this)
			.Where(ev => transform.parent.gameObject.activeInHierarchy)
			.Subscribe(ev =>
			{
				HandleMoviePlayerEvents(ev.Item1, ev.Item2, ev.Item3);
			});
	}

	private void ShowBuffering()
	{
		// The action goes through the injected store together with the audio mixer state, so the
		// crowd sound follows the loading symbol.
		store.Dispatch(new AudioMixerActions.SetCrowdSoundActive(true), audioMixerState);
		loadingSymbol.SetActive(true);
	}

	private void HideBuffering()
	{
		store.Dispatch(new AudioMixerActions.SetCrowdSoundActive(false), audioMixerState);
		loadingSymbol.SetActive(false);
	}

	private void HandleMoviePlayerEvents(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
	{
		switch (eventType)
		{
			case MediaPlayerEvent.EventType.StartedBuffering:
				ShowBuffering();
				break;
			case MediaPlayerEvent.EventType.Closing:
				// Closing hides buffering unless isPovChanged is set. The flag is cleared after
				// every handled event, so it affects at most one event.
				if (!isPovChanged)
				{
					HideBuffering();
				}
				break;
			case MediaPlayerEvent.EventType.Started:
			case MediaPlayerEvent.EventType.FinishedPlaying:
			case MediaPlayerEvent.EventType.FinishedBuffering:
				HideBuffering();
				break;
		}

		isPovChanged = false;
	}
}
