/*
 * Zenject installer that pools POV buttons, creating four up front from the prefab under this
 * installer's transform, and binds the scene's pin decorator as a single instance.
 */
using UnityEngine;
using Zenject;

namespace TaldeVik.POVNavigation
{
    public class PovSystemInstaller : MonoInstaller
    {
        [SerializeField] private POVButtonUI povButtonPrefab;

        [SerializeField] private PovPinDecorator povPinDecorator;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<POVButtonUI, POVButtonUI.Pool>()
                .WithInitialSize(4)
                .FromComponentInNewPrefab(povButtonPrefab)
                .UnderTransform(transform);

            Container.Bind<PovPinDecorator>().FromInstance(povPinDecorator).AsSingle();
        }
    }
}
