/*
 * Registers the current programming's callsigns with the Parse client each time the user becomes
 * authenticated, and watches the content now playing for a team the installation has no
 * subscription to. Such content gets a prompt, refined by team images and a name fetched from the
 * server; accepting turns on push notifications, adds the subscription and sends callsigns again.
 * Without a Parse app id, or with Parse turned off, the component removes itself and none of this
 * is wired up.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using TaldeVik.Security;
using TaldeVik.Data;
using TaldeVik.Notifications;
using TaldeVik.Configuration;
using TaldeVik.Environment;
using TaldeVik.Parse;
using TaldeVik.PushNotifications;
using SolveTor.ZENTATIADataClass;
using Notification = TaldeVik.Notifications.Notification;

public class ParseManager : MonoBehaviour {

    const string SignUpForAlertsAboutNewGames = "Sign up for alerts about new games.";
    const string WantToHearAbout = "Want to hear about {0}?";
    const string KeepMeUpdated = "Keep me updated";
    const string NoThanks = "No, Thanks";
    const string TeamIconKey = "TeamIcon";
    const string TeamBackgroundKey = "TeamBackground";
    readonly TimeSpan NotificationTimeout = TimeSpan.FromMinutes(1);

    [Inject] IFoxAuthorizationService security;
    [Inject] IPushNotificationsController pushNotificationsController;
    [Inject] ParseClient parseClient;
    [Inject] EnvironmentProvider environmentProvider;
    [Inject] ITvContentSource tvSource;

    void Start() {
        if (!string.IsNullOrEmpty(ConfigurationManager.BuildConfiguration.ParseAppId) && ConfigurationManager.BuildConfiguration.Parse) {
            // Only true values pass, so signing out does nothing while each new sign-in re-sends
            // callsigns.
            security.AuthenticationService.IsAuthenticated.Where(isAuthenticated => isAuthenticated).TakeUntilDestroy(this).Subscribe(_ =>
            {
                RefreshCallSigns();
            });

            // Content without a team entity is dropped; the subscription check runs per item and
            // only a false answer passes the original content on, so teams already subscribed get
            // no prompt.
            environmentProvider.CurrentContent.TakeUntilDestroy(this).Where(video => video != null && !string.IsNullOrEmpty(video.GetFoxTeamEntity())).Do(v =>
            {
                Debug.Log("[Tune-in Alert] Will try to show tune-in alert for: " + v.GetFoxTeamEntity());
            }).SelectMany(video => parseClient.ContainSubscription(video.GetFoxTeamEntity()).Where(containSub => !containSub).Select(_ => video)).Where(replayVideo => replayVideo != null).Subscribe(SendNotification);

        } else {
            Destroy(this);
        }
    }

    /// <summary>
    /// The first title uses the text asset keyed cdi-title-a; if that asset is absent, the null
    /// text formats as empty.
    /// </summary>
    void SendNotification(Content content) {
        Notification notification = new Notification(NotificationViewType.ZentatiaScreenNotification) {
            Title = string.Format(WantToHearAbout, content.text_assets.FirstOrDefault(x => x.key == "cdi-title-a")?.text),
            Body = SignUpForAlertsAboutNewGames,
            YesButton = new Notification.Button(KeepMeUpdated, () =>
            {
                pushNotificationsController.SubscribeToPushNotification();
                SubscribeTo(content);
            }),
            NoButton = new Notification.Button(NoThanks, () => {
                Debug.Log("[Tune-in Alert] User does not want to subscribe.");
            })
        };

        // The notification is shown only after the image request settles, so the response can set
        // its image and title first.
        string apiManagerURL = ConfigurationManager.BuildConfiguration.ServerUrl + content.GetTeamUrl();
        if (!string.IsNullOrEmpty(apiManagerURL)) {
            UniRx.ObservableWWW.GetWWW(apiManagerURL)
                .TakeUntilDestroy(this)
                .Select(www => JsonUtility.FromJson<NotificationImageCollection>(www.text))
                .DoOnError((Exception exception) => 
                {
                    // A failed request or unparsable response still shows the notification, with
                    // its first title.
                    notification.Show(NotificationTimeout);
                }).Subscribe(collection => 
            {
                var teamIcon = collection?.images?.FirstOrDefault(data => data.name == TeamIconKey);
                if (teamIcon != null) {
                   notification.ImageUrl = teamIcon.image;
                }

                var teamBackground = collection?.images?.FirstOrDefault(data => data.name == TeamBackgroundKey);
                if (teamBackground != null) {
                    notification.ImageUrl = teamBackground.image;
                }
                // A missing collection or name formats as empty, giving "Want to hear about ?".
                notification.Title = string.Format(WantToHearAbout, collection?.name);
                notification.Show(NotificationTimeout);
            });
        } else {
            notification.Show(NotificationTimeout);
        }
    }

    void SubscribeTo(Content content) {
        string entity = content.GetFoxTeamEntity();
        var subscription = parseClient.CreateSubscriptionFromEntity(entity);
        // Callsigns are sent again only after AddSubscription emits.
        parseClient.AddSubscription(subscription).Subscribe(b =>
        {
            RefreshCallSigns();
        });
    }

    /// <summary>
    /// Reads the current programming once per call; Subscribe() with no handler discards the
    /// result.
    /// </summary>
    void RefreshCallSigns() {
        var calls = tvSource.Programming.Value.Select(video => video.GetCallsign());
        parseClient.AddCallsigns(calls).Subscribe();
    }
}
