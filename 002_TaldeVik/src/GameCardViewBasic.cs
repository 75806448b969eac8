/*
 * Card view that receives a DataSourceItem and wires its play button to the item's click action.
 * Once the user presses play, the item's LoadingAssetBundles events drive the progress bar. A
 * preloaded game gets a fake, steadily growing fill instead. When
 * MainMenuViewController.FinalizedEnteringGame fires, CompleteLoader runs the bar to full over
 * about two seconds. _loadingEventIsRegistered keeps one subscription per item, and it is removed
 * from whichever item is held when unregistering.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeVik.Customization;

/// <summary>
/// Just play the game when the play button is selected
/// </summary>
public class GameCardViewBasic : MonoBehaviour, IReceiver<DataSourceItem>
{
	[Tooltip("The image that represents the progressbar.")]
	[SerializeField]
	protected Image _progressBar;

	[Tooltip("The button that will be used to activate the click action that is sent")]
	[SerializeField]
	protected VRButton _playButton;

	private DataSourceItem _dataSourceItem;
	/// <summary>
	/// Multiplied by Time.deltaTime and added to fillAmount every frame, so 0.1 fills an empty bar
	/// in about 10 seconds.
	/// </summary>
	private float _fakedProgressBarSpeed = 0.1f;//time interval to wait before updating progress bar

	private bool _userInitiatedLoadGameAction;
	private bool _receivedItemOnce;
	private bool _loadingEventIsRegistered;

	public virtual void Receive(DataSourceItem item)
	{
		// Unregister before replacing _dataSourceItem, because UnregisterLoadingEvent detaches
		// from whichever item is currently stored.
		UnregisterLoadingEvent();
		_dataSourceItem = item;
		// The button is wired even when item is null; UserInitiateGame checks for null before
		// acting.
		_playButton.Init( UserInitiateGame );
		if (_dataSourceItem != null )
		{
			RegisterLoadingEvent();
		}
	}
	protected virtual void UserInitiateGame()
	{
		if (_dataSourceItem != null && _dataSourceItem.clickAction != null)
		{
			_userInitiatedLoadGameAction = true;
			_dataSourceItem.clickAction();
		}
	}

	void OnLoadingAssetBundles()
	{
		UpdateProgressBar();
	}

	private System.Collections.IEnumerator CompleteLoader()
	{
		// For example, a fill of 0.6 gives percent 60 and an interval of 2/40 = 0.05 s. That makes
		// 41 steps, about 2 seconds. A full bar takes a single 0.02 s step.
		int percent = Mathf.CeilToInt(_progressBar.fillAmount* 100);
		float interval = 0.0f;

		if (percent != 100)
		{
			interval = 2.0f / (100-percent);
		}
		else
		{
			interval = 0.02f;
		}

		for (int x = percent; x <= 100; x++)
		{
			_progressBar.fillAmount = x / 100f;
			yield return new WaitForSeconds(interval);
		}
	}


	protected virtual void UpdateProgressBar()
	{
		// Loading events are ignored until the user has pressed play on this card.
		if (!_userInitiatedLoadGameAction)
		{
			return;
		}

		if (_dataSourceItem.preloadedGame)
		{
			StartFakeSpinnerAnimation();
		}
		else
		{
			if (_progressBar != null)
			{
				// Keeps a single subscription across loading updates; OnEnteredGame removes it.
				MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
				MainMenuViewController.FinalizedEnteringGame += OnEnteredGame;
				if (_dataSourceItem.isDownloading)
				{
					_progressBar.gameObject.SetActive(true);
					_progressBar.fillAmount = _dataSourceItem.loading;
				}
				else
				{
					_progressBar.gameObject.SetActive(false);
				}
			}
		}
	}

	void StartFakeSpinnerAnimation()
	{
		//This game is preloaded and so we won't ever get progress updates
		//So set it manually to match
		StartCoroutine(AnimateProgressBar(_fakedProgressBarSpeed));

		UnregisterLoadingEvent();
	}

	void OnEnteredGame()
	{
		if (_progressBar != null)
		{
			StartCoroutine(CompleteLoader());
		}
		MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
	}

	System.Collections.IEnumerator AnimateProgressBar(float speed)
	{
		// The loop never ends by itself; it stops on StopAllCoroutines or when the object is
		// disabled. Unity clamps Image.fillAmount to 0–1, so the bar stays full once it reaches 1.
		MainMenuViewController.FinalizedEnteringGame += OnEnteredGame;
		while (true)
		{
			if (_progressBar != null )
			{
				_progressBar.gameObject.SetActive(true);
				_progressBar.fillAmount += speed * Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void OnDestroy()
	{
		// The static event would otherwise keep a reference to this destroyed component.
		StopAllCoroutines();
		MainMenuViewController.FinalizedEnteringGame -= OnEnteredGame;
		UnregisterLoadingEvent();
	}

	void RegisterLoadingEvent()
	{
		// The flag prevents a second subscription that would make OnLoadingAssetBundles run twice
		// per event.
		if (_loadingEventIsRegistered)
		{
			return;
		}

		_dataSourceItem.LoadingAssetBundles += OnLoadingAssetBundles;
		_loadingEventIsRegistered = true;
	}

	void UnregisterLoadingEvent()
	{
		if (!_loadingEventIsRegistered)
		{
			return;
		}

		if (_dataSourceItem != null )
		{
			_dataSourceItem.LoadingAssetBundles -= OnLoadingAssetBundles;
		}
		_loadingEventIsRegistered = false;
	}
}
