/*
 * Loads the seating furniture for a content item. It hides the current arrangement, looks up the
 * content's asset bundle metadata, downloads each furniture bundle, and swaps the result into the
 * injected SeatingArrangement. The returned stream yields one Unit per downloaded bundle.
 */
using System;
using TaldeVik.Data.Repositories;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Seating
{
    public class SeatingProvider : MonoBehaviour
    {
        [Inject]
        SeatingArrangement seatingArrangement;

        [Inject]
        IAssetBundleRepository assetBundleRepository;

        public SeatingArrangement SeatingArrangement => seatingArrangement;

        public IObservable<Unit> LoadAsync(string contentId, string contentVideoId)
        {
            Debug.Log("[SeatingProvider] Loading Seating", gameObject);

            // Hidden at call time and shown again only when a furniture asset arrives, so content
            // without furniture bundles leaves seating hidden.
            seatingArrangement.ShowFurniture(false);

            // SelectMany(_ => _) flattens the metadata list so each bundle is filtered and
            // downloaded on its own.
            return assetBundleRepository
                .FindForContent(new DictionaryKeySpec(contentId, contentVideoId))
                .SelectMany(_ => _)
                .Where(x => x.asset_bundle.GetAssetType() == SolveTor.AssetBundleMetadata.AssetType.furnitureAsset)
                .SelectMany(metadata => AssetBundleManager.DownloadAssetBundleAsObservable<SuiteFurniture>(metadata))
                .Select(assetBundleRequest =>
                {
                    var furniture = assetBundleRequest.asset as SuiteFurniture;
                    
                    // Each successful download clears and replaces the previous furniture, so with
                    // several furniture bundles the last one to arrive is what remains shown.
                    if (furniture)
                    {
                        /// cleanup any previously set furniture
                        seatingArrangement.ClearFurniture();

                        /// set the new furniture
                        seatingArrangement.SetFurniture(furniture);

                        /// enable the furniture
                        seatingArrangement.ShowFurniture(true);
                    }
                    else
                    {
                        Debug.LogError("NO SEATING FURNITURES!");
                    }

                    // A Unit is emitted even when the asset was not SuiteFurniture, so subscribers
                    // cannot tell failure from success.
                    return Unit.Default;
                });
        }
    }
}
