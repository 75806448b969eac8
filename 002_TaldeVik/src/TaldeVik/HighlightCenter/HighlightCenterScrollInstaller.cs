/*
 * Binds pools of clip and category item prefabs, four of each created up front, and factories that
 * wrap a clip or category list in a list builder. It also exposes the serialized
 * HighlightCenterList to this container.
 */
using Zenject;
using UnityEngine;
using TaldeVik.UI;

namespace TaldeVik.HighlightCenter
{
    public class HighlightCenterScrollInstaller : MonoInstaller<HighlightCenterScrollInstaller>
    {
      [SerializeField] HighlightCenterClipItem clipItemPrefab;
      [SerializeField] HighlightCenterCatagoryItem catagoryItemPrefab;
      [SerializeField] HighlightCenterList highlightCenterList;
        
        public override void InstallBindings()
        {                
            Container.BindMemoryPool<HighlightCenterClipItem, HighlightCenterClipItem.Pool>()
                .WithInitialSize(4)
                .FromComponentInNewPrefab(clipItemPrefab);
            
            Container.BindMemoryPool<HighlightCenterCatagoryItem, HighlightCenterCatagoryItem.Pool>()
              .WithInitialSize(4)
              .FromComponentInNewPrefab(catagoryItemPrefab);

            // The list is the only Create argument; the builder's other constructor parameters are
            // resolved from this container.
            Container.BindFactory<System.Collections.Generic.IList<Clip>, HighlightCenterClipListBuilder, HighlightCenterClipListBuilder.Factory>();
            Container.BindFactory<System.Collections.Generic.IList<Category>, HighlightCenterCategoryListBuilder, HighlightCenterCategoryListBuilder.Factory>();
          
            Container.BindInstance(highlightCenterList);

        }
    }
}
