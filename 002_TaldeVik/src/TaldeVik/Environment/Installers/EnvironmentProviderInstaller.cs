/*
 * Zenject installer asset that registers the environment services: a single EnvironmentProvider,
 * an error catcher component on its own GameObject, a fallback Content entry, two content signals
 * and a shared CDIViewState.
 */
using System.Collections.Generic;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Discovery;
using UnityEngine;
using Zenject;

namespace TaldeVik.Environment.Installers
{
    [CreateAssetMenu(menuName = "Installers/Environment Provider")]
    public class EnvironmentProviderInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<EnvironmentProvider>().FromNew().AsSingle();
            
            // NonLazy makes the container create the error catcher GameObject during install
            // rather than when something first requests it.
            Container.BindInterfacesAndSelfTo<EnvironementErrorCatcher>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();

            // Fallback content with id DEFAULT and one 180-type video. Its model builder comes
            // from Container.Instantiate, so the builder's own dependencies are injected.
            Content defaultContent = new Content
                {
                    id = "DEFAULT",
                    ModelBuilder = Container.Instantiate<DefaultEnvironmentModelBuilder>(),
                    // Content videos
                    ContentVideos = new List<ContentVideo>
                    {
                        new ContentVideo
                        {
                            ContentId = "DEFAULT",
                            VideoId = "DEFAULT",
                            Type = "180"
                        }
                    }
                };
            
            Container.Bind<Content>().FromInstance(defaultContent).AsSingle();

            Container.DeclareSignal<ContentSelectedSignal>();
            Container.DeclareSignal<ContentLoadErrorSignal>();
            
            Container.Bind<CDIViewState>().FromNew().AsSingle();
        }
    }
}
