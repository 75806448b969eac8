/*
 * Runs every project-context installer from the build configuration against this container, in
 * list order.
 */
using TaldeVik.Configuration;
using ModestTree;
using UnityEngine;
using Zenject;

public class BuildConfigurationInstaller : MonoInstaller<BuildConfigurationInstaller>
{
	public override void InstallBindings()
	{
		foreach (var installer in ConfigurationManager.BuildConfiguration.ProjectContextInstallers)
		{
			Assert.IsNotNull(installer, "Found null installer in '{0}'", GetType());

			// Injection comes first so the installer's fields are filled before it binds.
			Container.Inject(installer);
			installer.InstallBindings();
		}
	}
}
