/*
 * Declares the refresh, clear, range updated and jump scroll signals. It also binds
 * ScrollPolicyFactory to build an IScrollPolicy for a given ScrollRect through its nested factory.
 */
using Zenject;
using UnityEngine.UI;

namespace TaldeVik.UI
{
  public class ScrollInstaller : MonoInstaller
  {
    public override void InstallBindings()
    {
      Container.DeclareSignal<RefreshScrollListSignal>();
      Container.DeclareSignal<ClearScrollListSignal>();
      Container.DeclareSignal<ScrollRangeUpdatedSignal>();
      Container.DeclareSignal<ScrollJumpSignal>();
      
      Container.BindFactory<ScrollRect, IScrollPolicy, ScrollPolicyFactory>()
        .FromFactory<ScrollPolicyFactory.Factory>();
    }
  }
}
