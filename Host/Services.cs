/*
 * The app-wide services' objects the scenes hold. Scene "Start" holds the two objects that live for
 * the whole run (DontDestroyOnLoad): SceneNavigation, which carries out a deep link once the main
 * scene is there, and BranchManager, which opens the Branch session and turns a link's metadata
 * into the DEEPLINK_RECEIVED event. Scene "Taldevik" holds the network and video error notices
 * (shown in the centre error dialog), the tune-in alert (ParseManager, shown in the Zentatia screen
 * notification view) and the main console's analytics (MainConsoleAnalyticsInstaller).
 */
using System.Collections.Generic;
using TaldeVik;
using TaldeVik.Deeplinking;
using TaldeVik.Notifications;
using Taldevik.Navigation;
using UnityEngine;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void StartServicesObjects()
        {
            new GameObject("SceneNavigation").AddComponent<SceneNavigation>();
            new GameObject("BranchManager").AddComponent<BranchManager>();
        }

        static void ServicesObjects(List<MonoInstaller> installers)
        {
            var services = new GameObject("Services");
            Child<NetworkErrorNotificationController>(services, "NetworkErrorNotification");
            Child<MoviePlayerErrorNotificationController>(services, "MoviePlayerErrorNotification");
            Child<ParseManager>(services, "ParseManager");
            installers.Add(Child<MainConsoleAnalyticsInstaller>(services, "MainConsoleAnalytics"));

            var tuneInView = NotificationView(new GameObject("ZentatiaScreenNotification"));
            tuneInView.gameObject.AddComponent<NotificationViewBroadcaster>()._type = NotificationViewType.ZentatiaScreenNotification;
        }
    }
}
