/*
 * Registers what the per-category result list needs: a pool of rows cloned from the row prefab,
 * the factory that builds a scroll list builder for a given entry list, and the
 * ResultInfoScrollList instance itself.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using TaldeVik.UI;
using TaldeVik.Core; 

namespace TaldeVik.Tabs.ResultsTab { 

    public class ResultInfoScrollListInstaller : MonoInstaller<ResultInfoScrollListInstaller>
    {
        [SerializeField] private ResultInfoScrollList resultInfoScrollList;
        [SerializeField] private ResultInfoElementItem resultInfolistelement;
        public override void InstallBindings()
        {
            // The pool starts with four rows instantiated from the prefab.
            Container.BindMemoryPool<ResultInfoElementItem, ResultInfoElementItem.Pool>()
                .WithInitialSize(4)
                .FromComponentInNewPrefab(resultInfolistelement);
            
            Container.BindFactory<IList<ResultsInfoTab>, ResultInfoScrollListBuilder, ResultInfoScrollListBuilder.Factory>();
            Container.BindInstance(resultInfoScrollList);
        }
    }
}
