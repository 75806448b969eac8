/*
 * Registers what the category grid needs: a pool of rows cloned from the row prefab, the factory
 * that builds a scroll list builder for a list of paired rows, and the ResultScrollList instance.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using TaldeVik.UI;
using TaldeVik.Core; 


namespace TaldeVik.Tabs.ResultsTab { 
    public class ResultScrollListInstaller : MonoInstaller<ResultScrollListInstaller>
    {
        [SerializeField] private ResultScrollList resultScrollList;
        [SerializeField] private ResultElementItem resultlistelement;
        public override void InstallBindings()
        {
            //things which are not specific for each scroll list
            Container.BindMemoryPool<ResultElementItem, ResultElementItem.Pool >()
                .WithInitialSize(4)
                .FromComponentInNewPrefab(resultlistelement);
            
            // The list argument is passed at Create time, and the pool comes from the binding
            // above.
            Container.BindFactory<IList<Results.ResultsTabHolder>, ResultScrollListBuilder, ResultScrollListBuilder.Factory>();
            Container.BindInstance(resultScrollList);
        }
    }
}
