/*
 * Shows queued text-and-icon notifications one at a time in a panel that follows the viewer's
 * head. Awake publishes the component as the static instance and starts a persistent coroutine.
 * CreateNotification only appends to the queue, and that coroutine takes entries in order. It
 * shows each entry for three seconds and waits for the hide animation to finish before moving to
 * the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationUI : Coroutiner
{
    [Serializable]
    public class NotificationParameters
    {
        public string text;

        public string spriteImageName;
    }

    [Serializable]
    public class NotificationComponents
    {
        public Text dialogText;
        public UIHider uiHider;
        public AudioSource audioSource;
        public Image iconImage;
    }

    [SerializeField]
    private NotificationComponents notificationComponents;

    private Vector3 uiOffset = new Vector3(0f, 12f, 30f);

    /// <summary>
    /// First in, first out; the entry on display stays at index 0 until its time is up, so Count
    /// includes it.
    /// </summary>
    private List<NotificationParameters> notificationQueue = new List<NotificationParameters>();

    public static NotificationUI instance { get; private set; }

    private void Awake()
    {
        instance = this;

        StartPersistentCoroutine(ShowNotificationCoroutine());

        LivatarManager.povChanged += HandlePovChanged;
    }

    private void OnDestroy()
    {
        // The static reference is cleared only if it still points here, so a newer instance that
        // replaced it is left alone.
        if (instance == this)
        {
            instance = null;
        }

        LivatarManager.povChanged -= HandlePovChanged;
    }

    private void HandlePovChanged(Vector3 headPosition)
    {
        transform.position = headPosition + uiOffset;
    }

    public void CreateNotification(NotificationParameters notificationParameters)
    {
        notificationQueue.Add(notificationParameters);
    }

    private IEnumerator ShowNotificationCoroutine()
    {
        while (true)
        {
            while (notificationQueue.Count > 0)
            {
                NotificationParameters notificationParameters = notificationQueue[0];

                float displayTime = 3f;
                // Real time since startup is used, so the three seconds are not stretched or
                // paused by Time.timeScale.
                float endTime = Time.realtimeSinceStartup + displayTime;

                if (!string.IsNullOrEmpty(notificationParameters.spriteImageName))
                {
                    // The name is a Resources path; the sprite covers the whole texture, with its
                    // pivot at the bottom-left corner and the image's pixels-per-unit.
                    Texture2D texture = Resources.Load(notificationParameters.spriteImageName) as Texture2D;
                    Rect rect = new Rect(0, 0, texture.width, texture.height);
                    notificationComponents.iconImage.sprite = Sprite.Create(texture, rect, Vector2.zero, notificationComponents.iconImage.pixelsPerUnit);
                }
                else
                {
                    // An empty name clears the icon, so the previous notification's sprite is not
                    // shown again.
                    notificationComponents.iconImage.sprite = null;
                }
                notificationComponents.dialogText.text = notificationParameters.text;

                notificationComponents.uiHider.Show();
                notificationComponents.audioSource.Play();

                while (Time.realtimeSinceStartup < endTime)
                {
                    yield return null;
                }

                // The entry is removed before hiding starts, so anything queued during the hide is
                // shown next.
                notificationQueue.RemoveAt(0);
                bool isWaitingForHide = true;
                // The Hide callback ends the wait, so two notifications never overlap on screen.
                notificationComponents.uiHider.Hide(() =>
                {
                    isWaitingForHide = false;
                });
                while (isWaitingForHide)
                {
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
