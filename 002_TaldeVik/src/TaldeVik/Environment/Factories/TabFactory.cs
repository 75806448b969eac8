/*
 * Loads a TabBase prefab from Resources by name and instantiates it through the Zenject container
 * so the new tab is injected.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment.Factories
{
	public class TabFactory : IFactory<string, TabBase>
	{
		private readonly DiContainer diContainer;

		public TabFactory(DiContainer container)
		{
			diContainer = container;
		}

		public TabBase Create(string tabName)
		{
			var tabPrefab = Resources.Load<TabBase>(tabName);
			// A missing resource logs an error and returns null, so callers must handle null.
			if (tabPrefab == null)
			{
				Debug.LogError(string.Format("Tab '{0}' does not exist in Resources", tabName));
				return null;
			}

			return diContainer.InstantiatePrefabForComponent<TabBase>(tabPrefab);
		}
	}
}
