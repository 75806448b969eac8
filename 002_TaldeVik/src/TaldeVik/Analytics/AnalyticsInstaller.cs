/*
 * Registers the analytics manager, the platform manager and each analytics area as single shared
 * instances, bound to their own type and to every interface they implement, so one object serves
 * every consumer of any of those types.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.Analytics
{
	[CreateAssetMenu(menuName = "Installers/Analytics")]
	public class AnalyticsInstaller : ScriptableObjectInstaller
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<AnalyticsManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<PlatformManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<SessionAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<SceneAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<GameAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<SocialAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<ControllerAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<InteractibleAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<POVAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<FacebookAnalytics>().AsSingle();
			Container.BindInterfacesAndSelfTo<PushNotificationAnalytics>().AsSingle();
		}
	}
}
