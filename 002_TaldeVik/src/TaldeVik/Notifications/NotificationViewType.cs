/*
 * The kinds of notification views; a view registers for several at once (flags), and
 * NotificationsManager keeps the views of each single kind.
 */
using System;

namespace TaldeVik.Notifications
{
    [Flags]
    public enum NotificationViewType
    {
        CenterErrorDialogBox = 1,
        MainConsoleNotificationBar = 2,
        ZentatiaScreenNotification = 4,
        CableAuthLogin = 8,
        CableAuthSuccessLogin = 16
    }
}
