/*
 * A pooled page in the paged collection grid that fills itself with content tiles from a pool of
 * 4x3 tiles. AddElements always clears the page before spawning tiles, and pads it with empty
 * tiles up to the requested capacity. The nested Pool hides pages when created and despawned, puts
 * despawned pages back under the group transform they were created in, and on reuse reactivates
 * them, stretches them to fill their parent and gives them a new CompositeDisposable.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data;
using TaldeVik.PushNotifications;
using TaldeVik.Utils;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Discovery
{
    public class CollectionPage : MonoBehaviour
    {
        public Transform contentParent = default;

        [Inject(Id = ContentTile.TileType.Normal4X3)]
        private ContentTile.Pool tilePool;

        [Inject] 
        private IPushNotificationsController pushNotificationsController;
        
        [Inject] 
        private HomeView home;

        private List<ContentTile> tiles = new List<ContentTile>();
        private CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Spawns one tile per element and then pads with empty tiles. For example, 5 elements with
        /// capacity 8 give 5 filled and 3 empty tiles. If elements exceed capacity, the loop count
        /// is negative and no padding is added.
        /// </summary>
        public void AddElements(IList<Content> elements, int capacity)
        {
            ClearElements();

            foreach (var element in elements)
            {
                var tile = tilePool.Spawn();
                tiles.Add(tile);

                tile.transform.SetParent(contentParent, false);

                tile.ConfigureFor(element);
                // Uses the first asset keyed "cdi-background-image-4x3"; if there is none, the url
                // passed is null.
                tile.backgroundImage.SetImage(element.image_assets
                    .FirstOrDefault(asset => asset.key == "cdi-background-image-4x3")?.url);
            }

            var emptyTilesToAdd = capacity - elements.Count;

            for (var i = 0; i < emptyTilesToAdd; i++)
            {
                var tile = tilePool.Spawn();
                tiles.Add(tile);

                tile.transform.SetParent(contentParent, false);
                tile.transform.Reset();
                tile.SetIsEmptyTile(true);
            }
        }

        /// <summary>
        /// Every tracked tile goes back to the tile pool, so the page can be refilled or despawned
        /// without orphaned tiles.
        /// </summary>
        public void ClearElements()
        {
            foreach (var tile in tiles)
            {
                tilePool.Despawn(tile);
            }

            tiles.Clear();

            disposables?.Dispose();
        }

        public class Pool : MemoryPool<CollectionPage>
        {
            private Transform originalParent;

            /// <summary>
            /// Every created page overwrites originalParent, so it holds the parent of the most
            /// recently created page.
            /// </summary>
            protected override void OnCreated(CollectionPage item)
            {
                item.gameObject.SetActive(false);
                originalParent = item.transform.parent;
            }

            protected override void OnDespawned(CollectionPage item)
            {
                item.ClearElements();
                item.gameObject.SetActive(false);
                item.transform.SetParent(originalParent, false);
            }

            /// <summary>
            /// Runs on each Spawn. The anchors are stretched to the full parent so the page fills
            /// whatever container it is placed in.
            /// </summary>
            protected override void Reinitialize(CollectionPage item)
            {
                item.gameObject.SetActive(true);

                item.disposables = new CompositeDisposable();
                var rect = item.GetComponent<RectTransform>();
                rect.anchorMax = Vector2.one;
                rect.anchorMin = Vector2.zero;
                rect.SetRect(Rect.zero);
            }
        }
    }
}
