using LorraRex;
using TaldeVik.Discovery;
using TaldeVik.Notifications;
using TaldeVik.Security;
using System;
using System.Linq;
using UniRx;
using Zenject;

public class ContentLoaderAuthenticationProxy : IContentLoader
{
    [Inject]
    private IContentLoader nextContentLoaderStep;
    [Inject]
    private IFoxAuthorizationService authorizationService;
    [Inject]
    private ITvContentSource tvSource;

    /// <summary>
    /// Creates an alert to authenticate, watches for user to authenticate, then tries to JIT this to allow launching content.
    /// </summary>
    /// <param name="content"></param>
    public IObservable<Unit> LoadContent(TaldeVik.Data.Content content)
    {
        // if content requires auth and user has not authenticated yet
        if (content.requires_auth && !authorizationService.IsAuthorized.Value)
        {
            /*
                Force a cable auth. Listen on observable for when user is cable authed and then JIT load the content. 
                Essentially this proxy for discovery.LoadGame enables authentication (to get PA key) AND just-in-time game loading in this case.
             */
            // Subscribed here, not by the caller: a new TV programming (a timer's, or the one fetched below)
            // re-renders the home, whose tile disposes its subscription, and the load would be dropped.
            var signedInAndLoaded = new AsyncSubject<Unit>();
            authorizationService.IsAuthorized.First(isAuthorized => isAuthorized)
                .Do(_ =>
                {
                    NotificationsManager.CloseAllViewsOfType(NotificationViewType.CableAuthLogin);
                    Notification notification = new Notification(NotificationViewType.CableAuthSuccessLogin);
                    notification.Title = LocManager.LocalizeString("UTFQDU7NVI");
                    notification.Show(TimeSpan.FromSeconds(2));
                })
                .SelectMany(_ =>
                {
                    return tvSource.GetLatestProgramming().Do(programming =>
                    {
                        if (programming.Any(x => x.id == content.id))
                        {
                            nextContentLoaderStep.LoadContent(programming.First(x => x.id == content.id))
                            .Subscribe();
                        }
                    }
                    );
                }
                )
                .Select(_ => UniRx.Unit.Default)
                .Subscribe(signedInAndLoaded);
            return signedInAndLoaded
                .DoOnSubscribe(() =>
                {
                    authorizationService.AuthenticationService.Authenticate();
                });
        }

        return nextContentLoaderStep.LoadContent(content);
    }
}
