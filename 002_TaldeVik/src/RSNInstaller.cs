/*
 * Zenject installer asset that registers the programming-related services as single shared
 * instances and declares the refresh signal. BindInterfacesAndSelfTo makes each concrete type
 * resolvable both as itself and through every interface it implements.
 */
using System;
using TaldeVik.Analytics;
using TaldeVik.RSN;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "RSNInstaller", menuName = "Installers/RSNInstaller")]
public class RSNInstaller : ScriptableObjectInstaller<RSNInstaller>
{
	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<ZENTATIAAnalytics>().AsSingle();
		Container.BindInterfacesAndSelfTo<ZENTATIAContentSource>().FromNew().AsSingle();

		var settings = new ZENTATIAProgrammingTimer.Settings
		{
			DitheringMaxValue = 10,
			EarlyFactor = TimeSpan.FromSeconds(30),
			TickInterval = TimeSpan.FromSeconds(10)
		};
		// The settings object built above is bound as an instance, so it can be injected wherever
		// the timer settings are requested.
		Container.Bind<ZENTATIAProgrammingTimer.Settings>().FromInstance(settings).AsSingle();
		Container.BindInterfacesAndSelfTo<ZENTATIAProgrammingTimer>().FromNew().AsSingle();
		Container.Bind<IProgrammingInfoRequest>().To<ProgrammingRequest>().FromNew().AsSingle();
		Container.BindInterfacesAndSelfTo<TvContentSourceBridge>().FromNew().AsSingle();
		Container.DeclareSignal<RefreshIntentSignal>();
	}
}
