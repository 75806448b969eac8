/*
 * Binds a pool of date items, each made from the prefab and created up front to
 * elementItemPoolSize. It also binds the builder factory that takes a date list and the scene's
 * day scroll list, so both can be injected.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabDateScrollListInstaller : MonoInstaller<ProgramTabDateScrollListInstaller>
    {
        [SerializeField] private ProgramTabDateItem elementItemPrefab;
        [SerializeField] private ProgramTabDateDayScrollList DayScrollList;

        /// <summary>
        /// Left at zero, the pool starts empty and creates items only on demand.
        /// </summary>
        [SerializeField] private int elementItemPoolSize = default;


        public override void InstallBindings()
        {

            Container
                .BindMemoryPool<ProgramTabDateItem, ProgramTabDateItem.Pool>()
                .WithInitialSize(elementItemPoolSize)
                .FromComponentInNewPrefab(elementItemPrefab);

            Container.BindFactory<IList<ProgramTabDateData>, ProgramTabDateScrollListBuilder, ProgramTabDateScrollListBuilder.Factory>();
            Container.BindInstance(DayScrollList);

        }
    }
}
