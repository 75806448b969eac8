/*
 * Registers each screen component with the Zenject container as one shared instance created from
 * its prefab, exposed as itself and its interfaces. The scene's own ScreenProvider is bound as
 * given. A single MediaPlayer is bound from its prefab, so every screen that injects MediaPlayer
 * receives the same player. The ScreenTrigger and VideoUI prefabs are instantiated through the
 * container so their injected fields get filled.
 */
namespace TaldeVik.Screen
{
  using UnityEngine;
  using Zenject;

  using RenderHeads.Media.AVProVideo;

  public class ScreenSystemInstaller : MonoInstaller
  {
    [SerializeField] ScreenProvider screenProvider;
    [SerializeField] StadiumScreen stadiumScreen;
    [SerializeField] TheaterScreen theaterScreen;
    [SerializeField] MosaicScreen mosaicScreen;
    [SerializeField] SphereScreen sphereScreen;
    [SerializeField] DynamicScreen dynamicScreen;
    [SerializeField] MediaPlayer MediaPlayerPrefab;
    [SerializeField] Transform ScreenTrigger;
    [SerializeField] Transform VideoUI;

    public override void InstallBindings()
    {
      //Bind Screens
      Container.BindInterfacesAndSelfTo<StadiumScreen>().FromComponentInNewPrefab(stadiumScreen).AsSingle();
      Container.BindInterfacesAndSelfTo<SphereScreen>().FromComponentInNewPrefab(sphereScreen).AsSingle();
      Container.BindInterfacesAndSelfTo<TheaterScreen>().FromComponentInNewPrefab(theaterScreen).AsSingle();
      Container.BindInterfacesAndSelfTo<MosaicScreen>().FromComponentInNewPrefab(mosaicScreen).AsSingle();
      Container.BindInterfacesAndSelfTo<DynamicScreen>().FromComponentInNewPrefab(dynamicScreen).AsSingle();
      Container.BindInterfacesAndSelfTo<ScreenProvider>().FromInstance(screenProvider).AsSingle();



      Container.Bind<MediaPlayer>().FromComponentInNewPrefab(MediaPlayerPrefab).AsSingle();

      Container.InstantiatePrefab(ScreenTrigger);
      Container.InstantiatePrefab(VideoUI);
    }
  }
}
