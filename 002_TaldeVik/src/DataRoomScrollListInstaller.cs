/*
 * Binds what the data-room scroll list needs: a pool of ElementItem rows built from a prefab, the
 * builder factory that takes a list of Results, and the scroll list itself.
 */
using System.Collections.Generic;
using TaldeVik.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DataRoomScrollListInstaller : MonoInstaller<DataRoomScrollListInstaller>
{
    [SerializeField] ElementItem elementItemPrefab;

    [SerializeField] private DataRoomScrollList testScrollList;

    public override void   InstallBindings()
    {
        
        // Four rows are instantiated from the prefab when the pool is set up.
        Container.BindMemoryPool<ElementItem, ElementItem.Pool>().WithInitialSize(4).FromComponentInNewPrefab(elementItemPrefab);
        
        Container.BindFactory<IList<Results>, DataRoomScrollListBuilder, DataRoomScrollListBuilder.Factory>();
        
        Container.BindInstance(testScrollList);
    }
}
