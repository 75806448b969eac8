/*
 * Binds the scene-assigned SeatingArrangement and SeatingProvider as single instances, so the
 * [Inject] fields in SeatingProvider and other consumers resolve to these objects.
 */
using TaldeVik.Seating;
using UnityEngine;
using Zenject;

namespace TaldeVik.Seating
{
public class SeatingSystemInstaller : MonoInstaller
{
   [SerializeField]
   SeatingArrangement seatingArrangement;

   [SerializeField]
   SeatingProvider seatingProvider;

   public override void InstallBindings()
   {
      Container.Bind<SeatingArrangement>().FromInstance(seatingArrangement).AsSingle();
      Container.Bind<SeatingProvider>().FromInstance(seatingProvider).AsSingle();
   }
}
}
