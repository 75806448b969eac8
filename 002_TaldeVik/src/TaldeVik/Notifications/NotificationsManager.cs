/*
 * Keeps a static registry from notification type to the views that can display it. A view is added
 * under each single enum flag contained in its key. GetViews polls the registry every frame until
 * a list appears, so a notification shown before its view registers is delivered once that view
 * does. Unregister deletes emptied lists, so a later wait resumes instead of yielding an empty
 * list.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace TaldeVik.Notifications
{
    public static class NotificationsManager
    {
        private static Dictionary<NotificationViewType, List<INotificationView>> _notificationViews = new Dictionary<NotificationViewType, List<INotificationView>>();

        public static void Register(NotificationViewType key, INotificationView viewController)
        {
            // The key is treated as a bit mask. A view registered with two flags combined is added
            // to the list of each flag. An enum value equal to zero never matches and is never
            // used as a dictionary key.
            foreach (var item in System.Enum.GetValues(typeof(NotificationViewType)))
            {
                var enumItem = (NotificationViewType)(int)item;
                if ((key & enumItem) == 0)
                    continue;
                if (!_notificationViews.ContainsKey(enumItem))
                    _notificationViews.Add(enumItem, new List<INotificationView>());
                _notificationViews[enumItem].Add(viewController);
            }
        }

        public static void Unregister(NotificationViewType key, INotificationView viewController)
        {
            foreach (var item in System.Enum.GetValues(typeof(NotificationViewType)))
            {
                var enumItem = (NotificationViewType)(int)item;
                if ((key & enumItem) == 0)
                    continue;

                if (_notificationViews.ContainsKey(enumItem))
                {
                    _notificationViews[enumItem].Remove(viewController);
                    if (_notificationViews[enumItem].Count == 0)
                    {
                        _notificationViews.Remove(enumItem);
                    }
                }
            }
        }

        public static IObservable<List<INotificationView>> GetViews(NotificationViewType key)
        {

            // return the first view it finds
            return Observable.EveryUpdate()
                 .Select((_) =>
                 {
                     List<INotificationView> list;
                     _notificationViews.TryGetValue(key, out list);
                     return list;
                 })
                .First(views => views != null);
        }

        /// <summary>
        /// Close all views of that type that are in the manager
        /// </summary>
        /// <param name="key"></param>
        public static void CloseAllViewsOfType(NotificationViewType key)
        {
            GetViews(key)
                .Subscribe(views =>
                {
                    // close all the views
                    foreach (var view in views)
                    {
                        view.Close();
                    }
                });
        }
    }
}
