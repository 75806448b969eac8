/*
 * Binds a pool of demo scroll elements, four created up front from the prefab, and the factory
 * that wraps string lists in demo builders.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.UI.Demo
{
  public class DemoScrollInstaller : MonoInstaller
  {
    [SerializeField] DemoScrollElement demoPrefab;

    public override void InstallBindings()
    {
      Container.BindMemoryPool<DemoScrollElement, DemoScrollElement.Pool>()
        .WithInitialSize(4)
        .FromComponentInNewPrefab(demoPrefab);

      Container.BindFactory<System.Collections.Generic.IList<string>, DemoListBuilder, DemoListBuilder.Factory>();
    }
  }
}
