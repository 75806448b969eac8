/*
 * Maps each non-null settings value from the injected application state to true. Along the way,
 * when a Unity asset keyed "default-venue" exists, it registers that asset with the asset bundle
 * repository, passing the given id as both content identifiers.
 */
using TaldeVik.Extensions;
using System;
using System.Linq;
using TaldeVik.Data.Repositories;
using UniRx;
using UnityEngine;
using Zenject;

public class DefaultEnvironmentModelBuilder : Data.Repositories.IModelBuilder
{
	[Inject]
	private IAssetBundleRepository assetBundleRepository;

	[Inject]
	private TaldeVik.ApplicationState applicationState;

	public IObservable<bool> Build(string id)
	{
		return applicationState.Settings
			.Where(settings => settings != null)
			.Select(settings =>
			{
				var unityAsset = settings.unityAssets.FirstOrDefault(x => x.key == "default-venue");
				// A missing default venue still emits true, so the build reports success without
				// registering anything.
				if (unityAsset != null)
				{
					assetBundleRepository.AddForContent(new[] {unityAsset.unityAsset}, id, id);
				}

				return true;
			});
	}
}
