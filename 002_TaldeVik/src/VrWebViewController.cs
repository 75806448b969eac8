/*
 * Wraps the CinemaFramework singleton's web view as an IWebView. OpenUrl loads a page and shows
 * the panel. While the component is enabled, the singleton's message, page-finished and keyboard
 * callbacks feed two Uri subjects and the keyboard animator. Close completes both subjects, hides
 * everything and destroys the object, so each instance serves one session.
 */
using System;
using DG.Tweening;
using TaldeVik;
using TaldeVik.Keyboard;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class VrWebViewController : MonoBehaviour, IWebView
{
	[SerializeField]
	private Animator webViewAnimator;

	[SerializeField]
	private Animator keyboardAnimator;

	[SerializeField]
	private Button browserBarCloseButton;
	
	[SerializeField]
	private Button browserBarBackButton;

	/// <summary>
	/// Fired when the keyboard is dismissed; Awake relays it to CloseKeyboard until this component
	/// is destroyed.
	/// </summary>
	[Inject]
	private KeyboardDismissedSignal keyboardDismissedSignal;

	private readonly Subject<Uri> onMessageReceieved = new Subject<Uri>();
	private readonly Subject<Uri> onFinishedPage = new Subject<Uri>();

	/// <summary>
	/// OpenUrl sets this to true and Close sets it to false; Close returns early while it is false,
	/// so a second call does nothing.
	/// </summary>
	private ReactiveProperty<bool> isVisible = new ReactiveProperty<bool>();

	void Awake()
	{
		browserBarBackButton.onClick.AddListener(Back);
		browserBarCloseButton.onClick.AddListener(Close);

		keyboardDismissedSignal
			.AsObservable
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				CloseKeyboard();
			});
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps the singleton from calling a
		// disabled or destroyed component.
		CinemaFramework.Instance.ReceivedMessageCallback += VrWebViewOnReceivedMessageCallback;
		CinemaFramework.Instance.ReceivedOnFinishedPage += HandleReceivedOnFinishedPage;
		CinemaFramework.Instance.OpenKeyboardCallback += InstanceOnOpenKeyboardCallback;
		CinemaFramework.Instance.CloseKeyboardCallback += InstanceOnCloseKeyboardCallback;
	}

	private void OnDisable()
	{
		CinemaFramework.Instance.ReceivedMessageCallback -= VrWebViewOnReceivedMessageCallback;
		CinemaFramework.Instance.ReceivedOnFinishedPage -= HandleReceivedOnFinishedPage;
		CinemaFramework.Instance.OpenKeyboardCallback -= InstanceOnOpenKeyboardCallback;
		CinemaFramework.Instance.CloseKeyboardCallback -= InstanceOnCloseKeyboardCallback;
	}

	private void InstanceOnCloseKeyboardCallback()
	{
		CloseKeyboard();
	}

	private void InstanceOnOpenKeyboardCallback(string obj)
	{
		keyboardAnimator.SetTrigger("Show");
	}

	private void VrWebViewOnReceivedMessageCallback(string url)
	{
		// new Uri throws on a string that is not an absolute URI, so a malformed url never reaches
		// subscribers.
		onMessageReceieved.OnNext(new Uri(url));
	}

	public void OpenUrl(string url, bool clearCookies = false)
	{
		CinemaFramework.Instance.LoadUrl(url);
		webViewAnimator.SetTrigger("Show");
		isVisible.Value = true;
	}


	private void HandleReceivedOnFinishedPage(string url)
	{
		onFinishedPage.OnNext(new Uri(url));
	}

	public void AddScheme(string scheme)
	{
		CinemaFramework.Instance.AddUrlScheme(scheme);
	}

	public void Close()
	{
		if (isVisible.Value == false)
		{
			return;
		}

		// Completing ends every subscriber's stream, and later OnNext calls are ignored, so the
		// subjects cannot be reused.
		onFinishedPage.OnCompleted();
		onMessageReceieved.OnCompleted();

		CloseKeyboard();
		webViewAnimator.SetTrigger("Hide");
		// Loading about:blank replaces the current page in the shared web view.
		CinemaFramework.Instance.LoadUrl("about:blank");
		isVisible.Value = false;
		// The object stays alive for three seconds after the Hide trigger.
		Destroy(this.gameObject, 3f);
	}

    public void ClearCookies()
    {
    }

    public IObservable<Uri> OnMessageReceieved()
	{
		return onMessageReceieved;
	}

	public IObservable<Uri> OnPageFinished()
	{
		return onFinishedPage;
	}

	public IReadOnlyReactiveProperty<bool> IsActive { get { return isVisible; } }

	public void Back()
	{
		CinemaFramework.Instance.GoBack();
	}

	public void Dispose()
	{
		onMessageReceieved.Dispose();
		onFinishedPage.Dispose();
		CinemaFramework.Instance.ReceivedMessageCallback -= VrWebViewOnReceivedMessageCallback;
		CinemaFramework.Instance.ReceivedOnFinishedPage -= HandleReceivedOnFinishedPage;
	}

	private void CloseKeyboard()
	{
		keyboardAnimator.SetTrigger("Hide");
		CinemaFramework.Instance.CloseKeyboard(false);
	}
}
