/*
 * Zenject installer that binds the scene's serialized MedalsTab instance, so other components can
 * have it injected.
 */
using TaldeVik.Tabs.MedalsTab;
using UnityEngine;
using Zenject;

public class MedalsTabInstaller : MonoInstaller
{
    [SerializeField] private MedalsTab medals;

    public override void InstallBindings()
    {
        Container.BindInstance(medals);
    }
}
