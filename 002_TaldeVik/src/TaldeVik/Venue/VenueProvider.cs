/*
 * Loads the venue pieces for a content item. It downloads every venue-related asset bundle, waits
 * for all of them, and instantiates each asset only once by keeping it in a name-keyed cache. The
 * newly requested set is then activated in place of the previous set. Cached instances stay under
 * this object while inactive, so switching back to earlier content reuses them.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Data.Repositories;
using TaldeVik.Utils;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Venue
{
	public class VenueProvider : MonoBehaviour
	{
		[Inject]
        IAssetBundleRepository assetBundleRepository;

		/// <summary>
		/// Keyed by asset name, so two bundles whose assets share a name share one instance.
		/// </summary>
		Dictionary<String, GameObject> cachedVenues = new Dictionary<string, GameObject>();
		/// <summary>
		/// The list of objects currently shown; Transition mutates and returns this same list.
		/// </summary>
		List<GameObject> currentVenueObjects = new List<GameObject>();

		public IObservable<Unit> LoadAsync(string contentId, string contentVideoId)
		{
			return assetBundleRepository
				.FindForContent(new DictionaryKeySpec(contentId, contentVideoId))
				.Where(bundles => bundles != null)
				.SelectMany(bundles => bundles)
				.Where(x =>
				{
					var assetType = x.asset_bundle.GetAssetType();
					return assetType == SolveTor.AssetBundleMetadata.AssetType.venueAsset
					   || assetType == SolveTor.AssetBundleMetadata.AssetType.customizationAsset
					   || assetType == SolveTor.AssetBundleMetadata.AssetType.eventAsset
					   || assetType == SolveTor.AssetBundleMetadata.AssetType.fixedAsset
					   || assetType == SolveTor.AssetBundleMetadata.AssetType.soundsAsset
					   || assetType == SolveTor.AssetBundleMetadata.AssetType.windowAsset;
				})
					.SelectMany(metadata => AssetBundleManager.DownloadAssetBundleAsObservable<GameObject>(metadata))
				.ToList()
				.Select(x =>
				{
					List<GameObject> requestedVenueObjects = new List<GameObject>();
					foreach (var request in x)
					{
						// Skip empty assets
						if (request.asset == null)
						{
							Debug.LogError("[VenueProvider] Found a null asset in assetbundles. Please fix or remove.");
							continue;
						}

						try
						{
							if (!cachedVenues.ContainsKey(request.asset.name))
							{
								var instance = UnityEngine.Object.Instantiate(request.asset) as GameObject;
								// Instances start inactive and are shown only by Transition.
								instance.SetActive(false);
								instance.transform.SetParent(transform);
								instance.transform.Reset();
								cachedVenues[request.asset.name] = instance;
								var renderers = instance.GetComponentsInChildren<Renderer>();
								foreach (var r in renderers)
								{
									// Reassigns each material's shader with the one of the same
									// name found at runtime. Reading r.material gives each
									// renderer its own material copy.
									r.material.shader = Shader.Find(r.material.shader.name);
								}
								requestedVenueObjects.Add(instance);
							}
							else
							{
								requestedVenueObjects.Add(cachedVenues[request.asset.name]);
							}
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}

					currentVenueObjects = Transition(currentVenueObjects, requestedVenueObjects);
					return Unit.Default;
				});
		}

		/// <summary>
		/// Keeps the list, so a later load still deactivates these objects before showing new ones.
		/// </summary>
		public void HideCurrentVenue()
		{
			SetVenueObjectState(currentVenueObjects, false);
		}

		/// <summary>
		/// Deactivating before activating means objects present in both lists end up active.
		/// </summary>
		private List<GameObject> Transition(List<GameObject> fromVenue, List<GameObject> toVenue)
		{
			SetVenueObjectState(fromVenue, false);
			fromVenue.Clear();
			SetVenueObjectState(toVenue, true);
			fromVenue.AddRange(toVenue);
			return fromVenue;
		}

		private static void SetVenueObjectState(List<GameObject> items, bool isActive)
		{
			if (items == null)
			{
				return;
			}

			foreach (var item in items)
			{
				item.SetActive(isActive);
			}
		}
	}
}
