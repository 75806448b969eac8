/*
 * Describes one notification and delivers it to each view registered for its Type. Every Show and
 * Hide variant calls NotificationsManager.GetViews, which waits until a view list exists for that
 * Type, then opens or closes all of those views. The timed variants open each view, wait for the
 * timeout in unscaled real time, and then close it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace TaldeVik.Notifications
{
    public class Notification
    {
        /// <summary>
        /// Priority is 1 unless it is set.
        /// </summary>
        private int priority = 1;

        public NotificationViewType Type { get; set; }
        public int Priority { get { return priority; } set { priority = value; } }
        public string Title { get; set; }
        public string Body { get; set; }
        public string ImageUrl { get; set; }
        public string BackgroundUrl { get; set; }

        public class Button
        {
            public Button(string text, Action action)
            {
                Text = text;
                Action = action;
            }

            public string Text { get; set; }
            public Action Action { get; set; }
        }

        public Button YesButton { get; set; }
        public Button NoButton { get; set; }
        public Button CancelButton { get; set; }

        public Notification(NotificationViewType type)
        {
            Type = type;
        }

        public void Show()
        {
            NotificationsManager
                .GetViews(Type)
                .Subscribe(views => views.ForEach(view => view.Open(this)));
        }

        public void Hide()
        {
            NotificationsManager
                .GetViews(Type)
                .Subscribe(views => views.ForEach(view => view.Close()));
        }

        public void Show(TimeSpan timeout)
        {
            NotificationsManager
                .GetViews(Type)
                .Subscribe(
                    delegate (List<INotificationView> views)
                    {
                        // Notification is not a MonoBehaviour, so the coroutines run on UniRx's
                        // MainThreadDispatcher. Each view gets its own coroutine, and they run
                        // side by side.
                        views.ForEach(view => MainThreadDispatcher.StartCoroutine(ShowThenHideSequence(view, timeout)));
                    });
        }

        public IObservable<Unit> Show(TimeSpan timeout, Action onComplete)
        {
            // Nothing happens until the returned observable is subscribed. The views are flattened
            // and each runs its own show-then-hide coroutine. onComplete fires once all coroutines
            // have ended, because GetViews completes after emitting its first list.
            return NotificationsManager
                .GetViews(Type)
                .SelectMany(views => views)
                .SelectMany(view => 
                {
                    return 
                        Observable.FromCoroutine(() => ShowThenHideSequence(view, timeout));
                })
                .DoOnCompleted(onComplete);
        }

        IEnumerator ShowThenHideSequence(INotificationView view, TimeSpan timeout)
        {
            view.Open(this);
            // Example: a TimeSpan of 2.5 seconds waits 2.5 real seconds, whatever Time.timeScale
            // is.
            yield return new WaitForSecondsRealtime((float)timeout.TotalSeconds);
            view.Close();
        }
    }
}
