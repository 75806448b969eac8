/*
 * Turns buffering events from the movie player into a connection-speed notice that follows the
 * viewer's head. Start registers with BufferingManager for the assigned player. Each
 * HandleStartBuffering starts a coroutine that rates the stall every frame and writes the shared
 * connectionSpeed field. HandleEndBuffering ends that coroutine by clearing isBuffering. A
 * persistent update coroutine watches connectionSpeed and shows, relabels or hides the panel
 * whenever the value changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LorraRex;
using UnityEngine;
using UnityEngine.UI;

public class ConnectionSpeedUI : Coroutiner, BufferingManager.IBufferingListener
{
    /// <summary>
    /// Playing means no stall is in progress; the other three values each need a matching entry in
    /// notificationStateParameters to supply their icon and text.
    /// </summary>
    public enum ConnectionSpeed
    {
        Low,
        Medium,
        High,
        Playing,
    }

    [Serializable]
    private class UIComponents
    {
        public UIHider hider;
        public Text text;
        public Image iconImage;
        public AudioSource audioSource;
    }
    [SerializeField]
    private UIComponents uiComponents;

    [Serializable]
    private class NotificationStateParameters
    {
        public ConnectionSpeed connectionSpeed;
        public Sprite sprite;
        [LocStringComment("Labeling the connection speed of the user")]
        public LocString messageText;
    }
    [SerializeField]
    private NotificationStateParameters[] notificationStateParameters;

    [SerializeField]
    private MoviePlayer moviePlayer;

    private bool isBuffering = false;

    private ConnectionSpeed connectionSpeed = ConnectionSpeed.Playing;

    /// <summary>
    /// Added to the head position on every point-of-view change, so the panel keeps a fixed offset
    /// from the viewer's head.
    /// </summary>
    private Vector3 uiOffset = new Vector3(0f, 16.5f, 30f);

    /// <summary>
    /// Durations of recent completed stalls in seconds, oldest first; each is clamped to 0–10 and
    /// at most five are kept.
    /// </summary>
    private List<float> bufferingTimes = new List<float>();
    private void Awake()
    {
        LivatarManager.povChanged += HandlePovChanged;
    }

    private void Start()
    {
        BufferingManager.Instance.RegisterBufferingListener(this, moviePlayer);
        foreach(NotificationStateParameters par in notificationStateParameters)
        {
            // Each localized message is initialized here, before the update coroutine starts and
            // reads its value.
            par.messageText.Init();
        }
        StartPersistentCoroutine(UpdateCoroutine());
    }

    private void OnDestroy()
    {
        LivatarManager.povChanged -= HandlePovChanged;
        if (BufferingManager.Instance != null)
        {
            BufferingManager.Instance.UnregisterBufferingListener(this, moviePlayer);
        }
    }

    public void HandleStartBuffering()
    {
        isBuffering = true;
        StartPersistentCoroutine(BufferStartCoroutine());
    }

    public void HandleEndBuffering()
    {
        isBuffering = false;
    }

    private IEnumerator BufferStartCoroutine()
    {
        float startBufferTime = Time.realtimeSinceStartup;
        float bufferingTime = 0;

        while (isBuffering)
        {
            // The average combines the stall still in progress with up to five past stalls. With
            // past stalls of 2 and 4 seconds and 3 seconds elapsed, (3 + 2 + 4) / 3 = 3, which is
            // not above 3, so the rating is High; at 12 seconds elapsed it is 6, which gives
            // Medium.
            bufferingTime = Time.realtimeSinceStartup - startBufferTime;
            float currentAverage = bufferingTime;
            foreach (float buffer in bufferingTimes)
            {
                currentAverage += buffer;
            }
            currentAverage /= (bufferingTimes.Count + 1);

            if (currentAverage > 6)
            {
                connectionSpeed = ConnectionSpeed.Low;
            }
            else if (currentAverage > 3)
            {
                connectionSpeed = ConnectionSpeed.Medium;
            }
            else
            {
                connectionSpeed = ConnectionSpeed.High;
            }
            yield return null;
        }

        // A stall is recorded only once buffering ends, clamped so one long stall counts at most
        // 10 seconds; the list is then trimmed from the front to the newest five.
        bufferingTimes.Add(Mathf.Clamp(bufferingTime, 0, 10));
        while (bufferingTimes.Count > 5)
        {
            bufferingTimes.RemoveAt(0);
        }

        // Returning to Playing lets the update coroutine hide the panel.
        connectionSpeed = ConnectionSpeed.Playing;
    }

    private void HandlePovChanged(Vector3 headPosition)
    {
        transform.position = headPosition + uiOffset;
    }

    private IEnumerator UpdateCoroutine()
    {
        // Starting from High makes the first frame see a change to Playing, but nothing is showing
        // yet, so that first pass does nothing.
        ConnectionSpeed previousConnectionSpeed = ConnectionSpeed.High;
        bool isShowing = false;

        while (true)
        {
            // Work happens only on frames where the rating changed, so the label is rewritten only
            // on transitions.
            if (connectionSpeed != previousConnectionSpeed)
            {
                if (connectionSpeed == ConnectionSpeed.Playing)
                {
                    if (isShowing)
                    {
                        uiComponents.hider.Hide();
                        isShowing = false;
                    }
                }
                else
                {
                    NotificationStateParameters notificationStateParameter = null;
                    // The first entry whose speed matches supplies the icon and text.
                    foreach (NotificationStateParameters parameter in notificationStateParameters)
                    {
                        if (parameter.connectionSpeed == connectionSpeed)
                        {
                            notificationStateParameter = parameter;
                            break;
                        }
                    }

                    // Moving between Low, Medium and High while visible only swaps text and icon;
                    // Show and the sound run only when the panel was hidden.
                    if (!isShowing)
                    {
                        uiComponents.hider.Show();
                        uiComponents.audioSource.Play();
                        isShowing = true;
                    }

                    uiComponents.text.text = notificationStateParameter.messageText.value;
                    uiComponents.iconImage.sprite = notificationStateParameter.sprite;
                }
            }
            previousConnectionSpeed = connectionSpeed;
            yield return null;
        }
    }
}
