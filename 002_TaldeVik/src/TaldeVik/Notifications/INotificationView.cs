/*
 * A view that shows a Notification (SimpleNotificationView); Notification.Show opens it and
 * closes it again.
 */
namespace TaldeVik.Notifications
{
    public interface INotificationView
    {
        void Open(Notification notification);
        void Close();
    }
}
