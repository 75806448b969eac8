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

        public override void Activate()
        {
            root.gameObject.SetActive(true);
            noContentMessage.gameObject.SetActive(false);
            if (!emptyPage) emptyPage = pagePool.Spawn();
            emptyPage.transform.SetParent(root, false);
            emptyPage.AddElements(new List<Content>(), 8);
            collectionPageProvider.Enable();

            collectionPageProvider.NumberOfPages
                .Where(numOfPages => numOfPages == 0)
                .Subscribe(_ =>
                {
                    noContentMessage.gameObject.SetActive(true);
                    noContentMessage.SetAsLastSibling();
                });

            collectionPageProvider.NumberOfPages
                .Where(numOfPages => numOfPages > 0)
                .Subscribe(_ =>
                {
                    noContentMessage.gameObject.SetActive(false);
                    
                    if (!emptyPage)
                        return;
                    
                    pagePool.Despawn(emptyPage);
                    emptyPage = null;
                });
        }

        public override void Deactivate()
        {
            collectionPageProvider.Disable();
            root.gameObject.SetActive(false);
            
            if (!emptyPage)
                return;
            
            pagePool.Despawn(emptyPage);
            emptyPage = null;
        }
    }
}
