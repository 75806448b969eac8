/*
 * Registers with Zenject a pool of medal list elements made from a prefab, a factory that builds
 * MedalScrollListBuilder from a list of MedalsData, and the scene's MedalsScrollList.
 */
using TaldeVik.Tabs.MedalsTab;
using Zenject;
using UnityEngine;
using System.Collections.Generic;

public class MedalScrollListInstaller : MonoInstaller<MedalScrollListInstaller>
{
    /// <summary>
    /// Number of elements the pool creates up front.
    /// </summary>
    static int memoryPoolSize = 9;
    [SerializeField]
    private MedalsTabListElement medalsListPrefab;
    [SerializeField]
    private MedalsScrollList medalsScrollList;

    public override void InstallBindings()
    {
        this.Container.BindMemoryPool<MedalsTabListElement, MedalsTabListElement.Pool>()
            .WithInitialSize(memoryPoolSize)
            .FromComponentInNewPrefab(this.medalsListPrefab);

        this.Container.BindFactory<IList<MedalsData>, MedalScrollListBuilder,MedalScrollListBuilder.Factory>();
        this.Container.BindInstance<MedalsScrollList>(this.medalsScrollList);
    }
}
