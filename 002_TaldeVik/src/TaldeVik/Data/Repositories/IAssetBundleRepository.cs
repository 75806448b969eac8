/*
 * The asset bundles (venues, seating, UI) named for each content and POV; implemented by
 * AssetBundleRepository, filled by the model builders and read by the venue, seating and UI providers.
 */
using System;
using SolveTor;

namespace TaldeVik.Data.Repositories
{
	public interface IAssetBundleRepository : IRepository<AssetBundleMetadata>
	{
		void AddForContent(AssetBundleMetadata[] items, string contentId, string povId);
		IObservable<AssetBundleMetadata[]> FindForContent(DictionaryKeySpec spec);
	}
}
