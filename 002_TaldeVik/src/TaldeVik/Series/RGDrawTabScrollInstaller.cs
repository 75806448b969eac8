/*
 * Registers memory pools for the four draw cell types; each pool is prewarmed with size instances
 * built from its prefab component. It also binds factories for the four scroll list builders,
 * which take a list of match URLs, and binds the scene's scroll list instance for injection.
 */
using TaldeVik.Core;
using Zenject;
using UnityEngine;
using System.Collections.Generic;
using TaldeVik.UI;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class RgDrawTabScrollInstaller : MonoInstaller<RgDrawTabScrollInstaller>
    {
        /// <summary>
        /// Initial count for each of the four pools separately; for example, 8 creates 32 cell
        /// instances up front.
        /// </summary>
        [SerializeField] int size;
        [SerializeField] RGDrawSinglesFinal RGDrawSinglesFinal;
        [SerializeField] RGDrawSinglesTemplate RGDrawSinglesTemplate;
        [SerializeField] RGDrawDoublesTemplate RGDrawDoublesTemplate;
        [SerializeField] RGDrawDoublesFinal RGDrawDoublesFinal;
        [SerializeField] RGDrawTabScrollList rgDrawTabScrollList;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<RGDrawSinglesFinal, RGDrawSinglesFinal.Pool>()
                     .WithInitialSize(size)
                     .FromComponentInNewPrefab(RGDrawSinglesFinal);

            Container.BindMemoryPool<RGDrawSinglesTemplate, RGDrawSinglesTemplate.Pool>()
                     .WithInitialSize(size)
                     .FromComponentInNewPrefab(RGDrawSinglesTemplate);

            Container.BindMemoryPool<RGDrawDoublesTemplate, RGDrawDoublesTemplate.Pool>()
                     .WithInitialSize(size)
                     .FromComponentInNewPrefab(RGDrawDoublesTemplate);

            Container.BindMemoryPool<RGDrawDoublesFinal, RGDrawDoublesFinal.Pool>()
                     .WithInitialSize(size)
                     .FromComponentInNewPrefab(RGDrawDoublesFinal);

            // The match URL list is the single runtime argument for each builder factory; the
            // builders' other dependencies are resolved from the container.
            Container.BindFactory<IList<RGDrawMatchUrl>, RGDrawSinglesTemplateScrollListBuilder, RGDrawSinglesTemplateScrollListBuilder.Factory>();
            Container.BindFactory<IList<RGDrawMatchUrl>, RGDrawSinglesFinalScrollListBuilder, RGDrawSinglesFinalScrollListBuilder.Factory>();
            Container.BindFactory<IList<RGDrawMatchUrl>, RGDrawDoublesTemplateScrollListBuilder, RGDrawDoublesTemplateScrollListBuilder.Factory>();
            Container.BindFactory<IList<RGDrawMatchUrl>, RGDrawDoublesFinalScrollListBuilder, RGDrawDoublesFinalScrollListBuilder.Factory>();

            Container.BindInstance(rgDrawTabScrollList);
        }
    }
}
