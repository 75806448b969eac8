/*
 * While this component is enabled, the INotificationView on the same GameObject is registered with
 * NotificationsManager under _type. It is unregistered on disable, so only active views receive
 * notifications.
 */
using UnityEngine;

namespace TaldeVik.Notifications
{
    [RequireComponent(typeof(INotificationView))]
    public class NotificationViewBroadcaster : MonoBehaviour
    {
        [SerializeField] public NotificationViewType _type;

        private INotificationView _view;

        void Awake()
        {
            _view = GetComponent<INotificationView>();
        }

        void OnEnable()
        {
            NotificationsManager.Register(_type, _view);
        }

        void OnDisable()
        {
            NotificationsManager.Unregister(_type, _view);
        }
    }
}
