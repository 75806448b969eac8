/*
 * Polls the Escape key every frame in a coroutine and tells a short press from one held past
 * longPressTime, sending either to the back handling. In the Taldevik scene, a back press first
 * closes an active 360 screen and its media players. If no 360 screen is active, it steps the
 * navigation menu back instead. Long presses are ignored on OVR platforms.
 */
using System.Collections;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Zenject;

public class BackButton : MonoBehaviour
{
	[Inject] private Redux.Store store;

	[SerializeField] private float longPressTime = 0.75f;


	private IEnumerator Start()
	{
		// Android back button key mapping
		float timePressed = 0;
		bool pressingBackButton = false;
		// Stops the Android back key from quitting the app, so its Escape events reach this loop
		// instead.
		Input.backButtonLeavesApp = false;

		while (true)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				pressingBackButton = true;
				timePressed = Time.time;
			}

			if (Input.GetKeyUp(KeyCode.Escape))
			{
				// supposed to be short press
				if (pressingBackButton && Time.time - timePressed < longPressTime)
				{
					DoBackButton(false);
				}

				pressingBackButton = false;
				timePressed = 0;
			}

			// Fires the long press while the key is still held. Clearing the flag here stops the
			// later key-up from also counting as a short press. With 0.75 and a press at 2.0 s,
			// this fires on the first frame after 2.75 s.
			if (pressingBackButton && Time.time - timePressed > longPressTime)
			{
				pressingBackButton = false;
				DoBackButton(true);
			}

			yield return null;
		}
	}

	private void DoBackButton(bool longPress) // if they hit the ui back button, or it was a long press
	{
		if (longPress && PlatformManager.IsOVR())
		{
			return;
		}

		if (TaldeVikScenes.IsActiveScene("Taldevik"))
		{
			HandleBackInTaldeVik();
		}
	}

	private void HandleBackInTaldeVik()
	{
		var navMenu = FindObjectOfType<NavigationMenuTab>();
		var videoPlayer = GameObject.FindGameObjectsWithTag("highlightcenter_360screen").FirstOrDefault();

		// check for video playing
		var carouselIsPlaying = videoPlayer != null && videoPlayer.activeInHierarchy;

		if (carouselIsPlaying)
		{
			// close the 360 if its playing
			var mediaPlayers = FindObjectsOfType<MediaPlayer>();
			foreach (var mediaPlayer in mediaPlayers)
			{
				mediaPlayer.CloseVideo();
			}

			videoPlayer.SetActive(false);
		}
		else if (navMenu != null)
		{
			navMenu.GoBack();
		}
	}}
