/*
 * Binds the scene's VenueProvider as a single instance, under its own type and any interfaces it
 * implements.
 */
using TaldeVik.Venue;
using UnityEngine;
using Zenject;

namespace TaldeVik.Venue
{
public class VenueSystemInstaller : MonoInstaller
{
    [SerializeField]
    private VenueProvider venueProvider;
    
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<VenueProvider>().FromInstance(venueProvider).AsSingle();
    }
}
}
