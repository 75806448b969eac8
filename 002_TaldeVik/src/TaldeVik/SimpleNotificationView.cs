/*
 * Displays a Notification with an optional icon, background, title, body and up to two buttons.
 * Open resets every field and fills in what the notification supplies. It then shows the panel,
 * through the animator's isShowing flag or by toggling uiRoot, and plays a sound if one is
 * assigned. A button click runs the notification's action and then closes the view.
 */
using TaldeVik.Notifications;
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TaldeVik
{
    public class SimpleNotificationView : MonoBehaviour, INotificationView
    {
        [SerializeField] GameObject uiRoot;
        [SerializeField] Animator animator;

        [SerializeField] URLImage _icon;
        [SerializeField] URLImage _background;
        [SerializeField] Text _title;
        [SerializeField] Text _body;

        [Serializable]
        public class NotificationButton
        {
            public Button _uguiButton;
            public Text text;
        }

        [SerializeField] NotificationButton _acceptButton;
        [SerializeField] NotificationButton _rejectButton;

        [SerializeField] AudioSource _audioSource;

        private Notification notification;

        void Awake()
        {
            // Starting cleared and closed keeps the panel hidden until the first Open.
            Clear();
            Close();
        }

        public void Open(Notification notification)
        {
            this.notification = notification;

            // Clearing first blanks any field the new notification leaves empty and drops
            // listeners from the previous one. Without it, old text or old click handlers would
            // remain, because SetButtonActive only adds listeners.
            Clear();

            if (!string.IsNullOrEmpty(notification.ImageUrl) && _icon != null)
                _icon.SetImage(notification.ImageUrl);

            if (!string.IsNullOrEmpty(notification.BackgroundUrl) && _background != null)
                _background.SetImage(notification.BackgroundUrl);

            if (!string.IsNullOrEmpty(notification.Title))
                TextUtils.SetText(_title, notification.Title);

            if (!string.IsNullOrEmpty(notification.Body))
                TextUtils.SetText(_body, notification.Body);

            // Only the yes and no buttons are mapped, to the accept and reject slots. A slot with
            // no matching button stays hidden after Clear.
            if (notification.YesButton != null)
                SetButtonActive(_acceptButton, notification.YesButton);

            if (notification.NoButton != null)
                SetButtonActive(_rejectButton, notification.NoButton);

            SetShowing(true);

            if (_audioSource != null)
                _audioSource.Play();
        }

        void Clear()
        {
            TextUtils.SetText(_title, string.Empty);
            TextUtils.SetText(_body, string.Empty);
            SetButtonInactive(_acceptButton);
            SetButtonInactive(_rejectButton);

            if (_icon != null)
                _icon.SetToDefaultImage();

            if (_background != null)
                _background.SetToDefaultImage();
        }

        public void Close()
        {
            SetShowing(false);
        }

        void SetShowing(bool isShowing)
        {
            // When an animator is assigned, it alone controls visibility and uiRoot is left
            // unchanged.
            if (animator != null)
                animator.SetBool("isShowing", isShowing);
            else
                uiRoot.SetActive(isShowing);
        }

        void SetButtonActive(NotificationButton button, Notification.Button buttonData)
        {
            // wrap the original callback to autocall close
            Action callback = () =>
            {
                buttonData.Action();
                // Close follows the action, so every click, accept or reject, dismisses the view.
                Close();
            };

            if (button._uguiButton != null)
            {
                button._uguiButton.gameObject.SetActive(true);
                // setup the on click for the button
                button._uguiButton.onClick.AddListener(() =>
                {
                    callback();
                });
            }
            // button text
            TextUtils.SetText(button.text, buttonData.Text);

        }

        void SetButtonInactive(NotificationButton button)
        {
            // remove delegate
            if (button._uguiButton != null)
            {
                button._uguiButton.gameObject.SetActive(false);
                button._uguiButton.onClick.RemoveAllListeners();
            }
            TextUtils.SetText(button.text, string.Empty);


        }
    }
}
