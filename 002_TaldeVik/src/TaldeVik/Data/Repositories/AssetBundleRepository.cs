/*
 * Keeps asset-bundle metadata in memory, indexed by bundle name, plus a table that lists which
 * bundle names belong to each content and point of view. AddForContent registers a batch under the
 * key content id plus pov id. FindForContent resolves the first matching key back to metadata
 * objects, while a name spec finds single entries. Clear empties both tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolveTor;
using UniRx;

namespace TaldeVik.Data.Repositories
{
	public class AssetBundleRepository : IAssetBundleRepository
	{
		private readonly Dictionary<string, AssetBundleMetadata> metadatas;
		private readonly Dictionary<string, string[]> nameLookupTable;

		public AssetBundleRepository()
		{
			metadatas = new Dictionary<string, AssetBundleMetadata>();
			nameLookupTable = new Dictionary<string, string[]>();
		}

		public IObservable<AssetBundleMetadata> Find(ISpecification<AssetBundleMetadata> spec)
		{
			return Observable.Return(metadatas?.Values)
				.SelectMany(metas => metas)
				.FirstOrDefault(spec.IsSatisfiedBy());
		}

		public void Add(AssetBundleMetadata item)
		{
			// The first registration wins; a later item with the same name is ignored, so a bundle
			// shared by several povs is stored once.
			if (metadatas.ContainsKey(item.name))
				return;
			metadatas.Add(item.name, item);
		}

		public void Clear()
		{
			metadatas.Clear();
			nameLookupTable.Clear();
		}

		public void AddForContent(AssetBundleMetadata[] items, string contentId, string povId)
		{
			var key = contentId + povId;
			// If the key is already present the whole call does nothing, even when the items
			// differ.
			if (nameLookupTable.ContainsKey(key))
				return; 
			
			var assetBundleNames = new List<string>();
			// Each bundle goes into the shared metadata table, and its name is recorded for this
			// key.
			foreach (var metadata in items)
			{
				Add(metadata);
				assetBundleNames.Add(metadata.name);
			}
			nameLookupTable.Add(key, assetBundleNames.ToArray());
		}

		public IObservable<AssetBundleMetadata[]> FindForContent(DictionaryKeySpec spec)
		{
			// If the spec accepts several keys, only the first one in dictionary enumeration order
			// is used.
			var metadataNames = nameLookupTable
				.Where(spec.IsSatisfiedBy())
				.Select(pair => pair.Value)
				.FirstOrDefault();

			if (metadataNames == null)
				return Observable.Empty<AssetBundleMetadata[]>();
			
			var foundMetas = metadataNames
				.Where(name => name != null && metadatas.ContainsKey(name))
				.Select(name => metadatas[name]).ToList();
			// Names with no stored metadata are dropped, and if none remain the stream completes
			// without a value instead of emitting an empty array.
			return foundMetas.Count <= 0 ? Observable.Empty<AssetBundleMetadata[]>() : Observable.Return(foundMetas.ToArray());
		}
	}

	public class AssetBundleNameSpec : ISpecification<AssetBundleMetadata>
	{
		readonly string name;
                        
		public AssetBundleNameSpec(string name)
		{
			this.name = name;
		}
                        
		public System.Func<AssetBundleMetadata, bool> IsSatisfiedBy()
		{
			return x => { return x.name == name; };
		}
	}
}
