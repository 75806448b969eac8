/*
 * Instantiates the rig prefab found in Resources at the UiSource's RigPath through the Zenject
 * container. The returned POVStadiumView receives its injections.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment.Factories
{
	/// <summary>
	/// Creates Rig Prefabs from the UiSourcingConfig
	/// </summary>
	public class RigFactory : IFactory<UiSource, POVStadiumView>
	{
		private readonly DiContainer container;

		public RigFactory(DiContainer container)
		{
			this.container = container;
		}

		public POVStadiumView Create(UiSource uiSource)
		{
			return container.InstantiatePrefabResourceForComponent<POVStadiumView>(uiSource.RigPath);
		}
	}
}
