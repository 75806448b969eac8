/*
 * Builds the default environment when the scene starts, then rebuilds the scene each time
 * EnvironmentProvider publishes a non-null content video. A rebuild fades the sphere in and hides
 * the current venue, loads and plays the screen for the video's type, loads venue, seating and UI
 * for its ids, and then fades back out. Switch drops the running sequence when a newer video
 * arrives, so only the latest one finishes.
 */
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Seating;
using TaldeVik.Screen;
using TaldeVik.UI;
using TaldeVik.Venue;
using System;
using UniRx;
using UniRx.Diagnostics;
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment
{
	public class EnvironmentBuilder : MonoBehaviour
	{
		[SerializeField] private GameObject initialLoadingObjects = null;
		[SerializeField] private FadeSphereController fadeSphere = null;
		[Inject] private CDIViewState cdiViewState = null;
		[Inject] private ScreenProvider screenProvider = null;
		[Inject] private VenueProvider venueProvider = null;
		[Inject] private SeatingProvider seatingProvider = null;
		[Inject] private UiProvider uiProvider = null;
		[Inject] private EnvironmentProvider environmentProvider = null;
		[Inject] private Content defaultContent = null;

		private void Start()
		{
			LoadDefaultEnvironment();
		}

		private void LoadDefaultEnvironment()
		{
			// Each step starts only after the previous one emits: build the model, load the venue,
			// remove the placeholder loading objects, fade out, load the "180" screen, then
			// activate the CDI view. The venue is loaded with the content id as both of its ids.
			defaultContent.ModelBuilder.Build(defaultContent.id)
				.SelectMany(_ => venueProvider.LoadAsync(defaultContent.id, defaultContent.id))
				.Do((_) => Destroy(initialLoadingObjects))
				.SelectMany(_ => fadeSphere.FadeOut())
				.SelectMany(_ => screenProvider.LoadAsync("180"))
				.Do(_ => cdiViewState.SetIsActive(true))
				.Subscribe();
		}

		private void OnEnable()
		{
			Debug.Log("ENVIRONTMENT BUILDER READY");

			environmentProvider
				.CurrentContentVideo
				.Where(x => x != null)
				.TakeUntilDestroy(this)
				.Select(x => LoadSequence(x))
				.Switch()
				.Subscribe();
		}

		/// <summary>
		/// Concat runs the five loads one after another in the order listed. The fade-out starts
		/// only after the whole chain completes.
		/// </summary>
		private IObservable<Unit> LoadSequence(ContentVideo video)
		{
			return Observable.Concat(
					fadeSphere.FadeIn().Do((_) => { venueProvider.HideCurrentVenue(); }),
					screenProvider.LoadAsync(video.Type).Do((screen) => screen.Play(video)).Select((_) => Unit.Default),
					venueProvider.LoadAsync(video.ContentId, video.VideoId),
					seatingProvider.LoadAsync(video.ContentId, video.VideoId),
					uiProvider.Load(video.ContentId, video.VideoId))
				.ContinueWith(_ => fadeSphere.FadeOut())
				.Debug("LoadSequence");
		}
	}
}
