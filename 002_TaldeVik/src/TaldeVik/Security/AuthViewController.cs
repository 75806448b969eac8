/*
 * Leads the user through sign-in with the cable sign-in prompt (NotificationViewType.CableAuthLogin):
 * StartAuth starts the provider's sign-in (IAuthenticationService.Authenticate, the provider's page
 * in a web view) and puts up the prompt, whose accept button starts it again if the user closed the
 * page before signing in. Once signed in it authorizes, and once authorized it closes the prompt.
 * Bound by the SSO installers.
 */
using LorraRex;
using TaldeVik.Notifications;
using UniRx;

namespace TaldeVik.Security
{
	public class AuthViewController : IAuthViewController
	{
		private readonly CompositeDisposable disposables = new CompositeDisposable();

		public void StartAuth(IAuthorizationService authorizationService)
		{
			var authenticationService = authorizationService.AuthenticationService;

			if (!authenticationService.IsAuthenticated.Value)
			{
				var notification = new Notification(NotificationViewType.CableAuthLogin)
				{
					YesButton = new Notification.Button(LocManager.LocalizeString("6L0RPQ76XI"), authenticationService.Authenticate),
					NoButton = new Notification.Button(LocManager.LocalizeString("G2ZVYHBCF6"), () => { })
				};
				notification.Show();
				authenticationService.Authenticate();
			}

			authenticationService.IsAuthenticated
				.Where(isAuthenticated => isAuthenticated)
				.First()
				.Subscribe(_ => authorizationService.Authorize())
				.AddTo(disposables);

			authorizationService.IsAuthorized
				.Where(isAuthorized => isAuthorized)
				.First()
				.Subscribe(_ => NotificationsManager.CloseAllViewsOfType(NotificationViewType.CableAuthLogin))
				.AddTo(disposables);
		}

		public void Dispose()
		{
			disposables.Dispose();
		}
	}
}
