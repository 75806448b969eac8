/*
 * Shows localized dialogs for network reachability. It opens a no-connection dialog when the
 * network is unreachable and a Wi-Fi-unavailable dialog on carrier data. On a local area network
 * it closes every open center error dialog, whoever opened it. When an environment provider is
 * injected, each current-content change re-checks the current reachability.
 */
using TaldeVik.Environment;
using TaldeVik.Notifications;
using TaldeVik.States;
using LorraRex;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik
{
	public class NetworkErrorNotificationController : MonoBehaviour
	{
		private readonly string Dismiss = LocManager.LocalizeString("8X6NFO3NDB");

		[InjectOptional]
		private EnvironmentProvider environmentProvider;

		[Inject]
		NetworkState networkState;

		Notification noConnection;
		Notification wifiUnavailable;

		void Awake()
		{

			// SkipWhile drops reachability values until Start has built both notifications; after
			// the first value passes, it no longer filters.
			networkState.Reachability
				.TakeUntilDestroy(this)
				.SkipWhile(_ => noConnection == null || wifiUnavailable == null)
				.Subscribe(HandleReachability);

			if (environmentProvider == null)
				return;

			environmentProvider.CurrentContent.TakeUntilDestroy(this).Subscribe(_ => { HandleReachability(networkState.Reachability.Value); });
		}

		void Start()
		{
			noConnection = new Notification(NotificationViewType.CenterErrorDialogBox)
			{
				Title = LocManager.LocalizeString("TZ0PKLO6GU"),
				Body = LocManager.LocalizeString("WPLW2QA7TC"),
				YesButton = new Notification.Button(Dismiss, () => {})
			};

			wifiUnavailable = new Notification(NotificationViewType.CenterErrorDialogBox)
			{
				Title = LocManager.LocalizeString("IHZ6BF0AYP"),
				Body = LocManager.LocalizeString("CIBJKP80ZP"),
				YesButton = new Notification.Button(Dismiss, () => {})
			};
		}

		void HandleReachability(NetworkReachability reachability)
		{
			switch (reachability)
			{
				case NetworkReachability.NotReachable:
					noConnection.Show();
					break;
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					wifiUnavailable?.Show();
					break;
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					NotificationsManager.CloseAllViewsOfType(NotificationViewType.CenterErrorDialogBox);
					break;
			}
		}
	}
}
