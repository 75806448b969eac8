/*
 * Scene "Taldevik": the sign-in part, as the scene file holds it: the cable sign-in dialog, a
 * notification view registered for the sign-in prompt (CableAuthLogin, put up by the auth view
 * controller) and the signed-in message (CableAuthSuccessLogin, shown by the sign-in gate).
 */
using TaldeVik.Notifications;
using UnityEngine;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void SignInObjects()
        {
            var dialog = NotificationView(new GameObject("CableAuthDialog"));
            dialog.gameObject.AddComponent<NotificationViewBroadcaster>()._type = NotificationViewType.CableAuthLogin | NotificationViewType.CableAuthSuccessLogin;
        }
    }
}
