/*
 * Shows the collection screen. On activation it puts a placeholder page of 8 empty tiles under
 * root and enables the page provider. It then reacts to NumberOfPages: a count of 0 shows the
 * no-content message, and a positive count hides it and despawns the placeholder. Deactivate drops
 * these subscriptions, disables the provider, hides the root and returns any remaining placeholder
 * to the pool.
 */
using Demo;
using UnityEngine;
using Zenject;
using UniRx;
using TaldeVik.Data;
using System.Collections.Generic;

namespace TaldeVik.Discovery
{
    public class CollectionView : ContentPage
    {
        [SerializeField] Transform root = default;
        [SerializeField] Transform noContentMessage = default;

        [Inject] private IPageProvider collectionPageProvider;
        [Inject] private CollectionPage.Pool pagePool;
        private CollectionPage emptyPage;
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public override void Activate()
        {
            // Clearing first keeps repeated activations from stacking duplicate subscriptions.
            subscriptions.Clear();
            root.gameObject.SetActive(true);
            noContentMessage.gameObject.SetActive(false);
            // An existing placeholder is reused rather than spawning a second one. The Unity null
            // check also treats a destroyed object as missing.
            if (!emptyPage) emptyPage = pagePool.Spawn();
            emptyPage.transform.SetParent(root, false);
            emptyPage.AddElements(new List<Content>(), 8);
            collectionPageProvider.Enable();

            collectionPageProvider.NumberOfPages
                .Where(numOfPages => numOfPages == 0)
                .Subscribe(_ =>
                {
                    // Moved to the last sibling so it draws above the pages under the same parent.
                    noContentMessage.gameObject.SetActive(true);
                    noContentMessage.SetAsLastSibling();
                })
                .AddTo(subscriptions);

            collectionPageProvider.NumberOfPages
                .Where(numOfPages => numOfPages > 0)
                .Subscribe(_ =>
                {
                    noContentMessage.gameObject.SetActive(false);
                    
                    if (!emptyPage)
                        return;
                    
                    // The placeholder is despawned only once; the emptyPage check above skips it
                    // on later counts.
                    pagePool.Despawn(emptyPage);
                    emptyPage = null;
                })
                .AddTo(subscriptions);
        }

        public override void Deactivate()
        {
            subscriptions.Clear();
            collectionPageProvider.Disable();
            root.gameObject.SetActive(false);
            
            if (!emptyPage)
                return;
            
            pagePool.Despawn(emptyPage);
            emptyPage = null;
        }
    }
}
