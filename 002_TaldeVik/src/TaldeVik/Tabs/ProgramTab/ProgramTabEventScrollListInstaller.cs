/*
 * Binds a pool of event rows, each made from the prefab and created up front to poolInitialSize.
 * It also binds the builder factory that takes an event list and the scene's event scroll list, so
 * both can be injected.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabEventScrollListInstaller : MonoInstaller<ProgramTabEventScrollListInstaller>
    {
        [SerializeField] private ProgramTabEventItem elementItemPrefab;
        [SerializeField] private ProgramTabEventScrollList DayScrollList;

        /// <summary>
        /// Left at zero, the pool starts empty and creates rows only on demand.
        /// </summary>
        [SerializeField] private int poolInitialSize = default;


        public override void InstallBindings()
        {

            Container
                .BindMemoryPool<ProgramTabEventItem, ProgramTabEventItem.Pool>()
                .WithInitialSize(poolInitialSize)
                .FromComponentInNewPrefab(elementItemPrefab);

            Container.BindFactory<IList<ProgramTabEventData>, ProgramTabEventScrollListBuilder, ProgramTabEventScrollListBuilder.Factory>();
            Container.BindInstance(DayScrollList);

        }
    }
}
