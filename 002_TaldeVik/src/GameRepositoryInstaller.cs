/*
 * Registers the game repositories and both model builders with the Zenject container as single
 * instances, in an installer asset created from the editor's asset menu.
 */
using Data.Repositories;
using TaldeVik.Data.Repositories;
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "GameRepositoryInstaller", menuName = "Installers/GameRepositoryInstaller")]
public class GameRepositoryInstaller : ScriptableObjectInstaller<GameRepositoryInstaller>
{
    public override void InstallBindings()
    {
        // ContentRepository is bound both as IDisposable and as IContentRepository, and AsSingle
        // on the same concrete type lets Zenject share one instance between the two bindings.
        Container.Bind<System.IDisposable>().To<ContentRepository>().AsSingle();
        Container.Bind<IContentRepository>().To<ContentRepository>().AsSingle();
        Container.Bind<IGameDataRepository>().To<GameDataRepository>().AsSingle();
        Container.Bind<ICalibrationGroupRepository>().To<CalibrationGroupRepository>().AsSingle();
        Container.Bind<IAssetBundleRepository>().To<AssetBundleRepository>().AsSingle();
        
        Container.Bind<ZENTATIAGameModelBuilder>().AsSingle();
        Container.Bind<StadiumGameModelBuilder>().AsSingle();
    }
}
