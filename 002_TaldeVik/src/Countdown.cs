/*
 * Runs a countdown as a coroutine on real time since startup, so time scale does not affect it.
 * Each frame it updates an optional text, a fill image and a rotating end cap. When the duration
 * has elapsed it clears the text and invokes the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour

{
	[SerializeField]
	private float countdownDuration;

	[Header("UI")]
	[SerializeField]
	private Text timerText;

	[SerializeField]
	private Image fillImage;

	[SerializeField]
	private Transform endCap;

	public void StartCountdown(Action onCountdownComplete)
	{
		StartCoroutine(CountdownCoroutine(onCountdownComplete));
	}

	public IEnumerator CountdownCoroutine(Action onCountdownComplete)
	{
		var endTime = Time.realtimeSinceStartup + countdownDuration;
		while (Time.realtimeSinceStartup < endTime)
		{
			float timeRemaining = endTime - Time.realtimeSinceStartup;

			if (timerText != null)
			{
				// Ceil rounds up, so 0.2 s left still shows 1 and the display never reads 0 while
				// running.
				timerText.text = Mathf.Ceil(timeRemaining).ToString("F0");
			}

			if (fillImage != null)
			{
				fillImage.fillAmount = Mathf.Lerp(0, 1, (countdownDuration - timeRemaining) / countdownDuration);
			}
			if (endCap != null)
			{
				endCap.localEulerAngles = new Vector3(0,0, -(Mathf.Lerp(0, 1, (countdownDuration - timeRemaining) / countdownDuration) * 360));
			}

			yield return null;
		}

		if (timerText != null)
		{
			timerText.text = string.Empty;
		}

		if (onCountdownComplete != null)
		{
			onCountdownComplete();
		}
	}
}
