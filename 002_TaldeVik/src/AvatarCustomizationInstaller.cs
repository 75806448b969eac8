/*
 * Registers the customization menu and a shared customization state with the Zenject container,
 * but only when the build configuration enables both multiplayer and customization; otherwise the
 * installer binds nothing.
 */
using TaldeVik.Configuration;
using TaldeVik.Multiplayer.Customization;
using Photon;
using UnityEngine;
using Zenject;

public class AvatarCustomizationInstaller : MonoInstaller
{
    [SerializeField]
    private CustomizationMenu customizationMenuPrefab;
    [SerializeField]
    private Transform customizationMenuPin;

    public override void InstallBindings()
    {
        if (!ConfigurationManager.BuildConfiguration.Multiplayer ||
            !ConfigurationManager.BuildConfiguration.CustomizationEnabled)
        {
            return;
        }

        // The menu is instantiated once from the prefab, parented under the pin transform, and
        // NonLazy makes it exist at install time rather than on first injection.
        Container.Bind<CustomizationMenu>()
            .FromComponentInNewPrefab(customizationMenuPrefab)
            .UnderTransform(customizationMenuPin)
            .AsSingle()
            .NonLazy();

        // AsSingle means every consumer that injects CustomizationState receives the same
        // instance.
        Container.Bind<CustomizationState>()
            .FromNew()
            .AsSingle();
    }
}
