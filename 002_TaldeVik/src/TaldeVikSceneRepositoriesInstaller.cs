/*
 * Scene installer that binds one shared ImageAssetRepository for the scene container.
 */
using TaldeVik.Data.Repositories;
using UnityEngine;
using Zenject;

public class TaldeVikSceneRepositoriesInstaller : MonoInstaller<TaldeVikSceneRepositoriesInstaller>
{
  public override void InstallBindings()
  {
    Container.Bind<ImageAssetRepository>().AsSingle();
  }
}
