/*
 * Shows the splash screen for waitTimeOut seconds. It then either loads the "Taldevik" scene or,
 * if the tutorial is enabled and not yet marked complete in PlayerPrefs, plays a tutorial video
 * from StreamingAssets in the same MediaPlayer. The tutorial ends when the video finishes playing
 * or when the skip button is pressed. Both paths log analytics, store the completion flag and load
 * the main scene. tutorialStarted gates both handlers, so neither acts before StartTutorial has
 * run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Analytics;
using RenderHeads.Media.AVProVideo;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using EventType = RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType;

public class SplashScreenManager : MonoBehaviour
{
	[SerializeField]
	private float waitTimeOut;
	[SerializeField]
	private MediaPlayer mediaPlayer;
	[SerializeField]
	private bool enableTutorial;
	[SerializeField]
	private string tutorialVideoPath;
	[SerializeField]
	private GazeFollow gazeFollow;
	[SerializeField] 
	private Button skipButton;

	private const string PlayerPrefTutorialComplete = "TutorialComplete";

	private bool splashEnded;
	private bool tutorialStarted;
	private float timeTutorialStarted;

	private List<Texture2D> listTexture;
	private List<string> listVideoPath;
	[Inject] private AnalyticsManager analytics = null;

	private void Awake()
	{
		// Keeps the screen from sleeping during the splash and the tutorial video.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private void Start()
	{
		mediaPlayer.Events.AsObservable()
			.TakeUntilDestroy(this)
			.Where(tuple => tuple.Item2 == EventType.FinishedPlaying)
			.Subscribe(tuple =>
				   {
					   if (tutorialStarted)
					   {
						   analytics.LogEvent_VideoTutorialCompleted();
						   HandleTutorialEnded();
					   }
				   });

		skipButton.gameObject.SetActive(false);

		skipButton.onClick.AddListener(() =>
		{
			if (!tutorialStarted) return;
			analytics.LogEvent_VideoTutorialSkipped(Time.realtimeSinceStartup - timeTutorialStarted);
			HandleTutorialEnded();
		});
		StartCoroutine(TrackSplashTimeout());
	}

	IEnumerator TrackSplashTimeout()
	{
		// Uses scaled Time.time, so with waitTimeOut of 3 the splash ends on the first frame at
		// least 3 game seconds in.
		float endTime = Time.time + waitTimeOut;

		while (Time.time < endTime)
		{
			yield return null;
		}

		if (!splashEnded)
		{
			HandleSplashEnded();
		}
	}

	private void HandleSplashEnded()
	{
		splashEnded = true;
		var tutorialComplete = PlayerPrefs.GetInt(PlayerPrefTutorialComplete, 0) > 0;
		if (!enableTutorial || tutorialComplete)
		{
			GoToMainScene();
		}
		else
		{
			StartTutorial();
		}
	}

	private void HandleTutorialEnded()
	{
		// Clearing tutorialStarted first stops a later FinishedPlaying event or skip click from
		// logging and loading the scene a second time.
		tutorialStarted = false;
		PlayerPrefs.SetInt(PlayerPrefTutorialComplete, 1);
		GoToMainScene();
	}

	private void GoToMainScene()
	{
		SceneManager.LoadSceneAsync("Taldevik");
	}

	private void StartTutorial()
	{
		mediaPlayer.CloseVideo();
		mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, tutorialVideoPath, true);
		gazeFollow.enabled = false;
		skipButton.gameObject.SetActive(true);
        tutorialStarted = true;
		timeTutorialStarted = Time.realtimeSinceStartup;
	}
}
