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

		public TabBase Create(string param1)
		{
			var tabPrefab = Resources.Load<TabBase>(param1);
			if (tabPrefab == null)
			{
				Debug.LogError(string.Format("Tab '{0}' does not exist in Resources", param1));
				return null;
			}

			return diContainer.InstantiatePrefabForComponent<TabBase>(tabPrefab);
		}
	}
}
