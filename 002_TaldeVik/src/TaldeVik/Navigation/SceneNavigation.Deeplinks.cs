/*
 * The deeplinks SceneNavigation carries out once the main scene ("Taldevik") is active. A game
 * deeplink opens its content through the scene's content loader (the home): a ZENTATIA one looks
 * the content up in the latest TV programming (by its content_id keyword or its id), any other in
 * the repository's spotlight by the game id. An invite deeplink asks to join the friend. The
 * actions wait in a queue; the first time the main scene is there they run one frame later, once
 * the scene's objects have started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Deeplinking;
using TaldeVik.Discovery;
using TaldeVik.Social;
using UniRx;
using UnityEngine;
using Zenject;

namespace Taldevik.Navigation
{
    public partial class SceneNavigation
    {
        private void HandleTaldeVik()
        {
            var args = deeplinksArgs;
            deeplinksArgs = null;

            if (actionQueue == null)
            {
                actionQueue = new Queue<Action>();
            }

            if (args.type == DeeplinksArgs.GAME_TYPE)
            {
                TagAnalytics();
                actionQueue.Enqueue(() => LoadGame(args));
            }
            else if (args.type == DeeplinksArgs.INVITE_TYPE && !string.IsNullOrEmpty(args.friendId))
            {
                actionQueue.Enqueue(() => Resolve<SocialManager>()?.JoinUser(args.friendId));
            }
            else
            {
                return;
            }

            if (mainmenuAlreadyLoaded)
            {
                RunQueuedActions();
                return;
            }

            mainmenuAlreadyLoaded = true;
            Observable.NextFrame().Subscribe(_ => RunQueuedActions());
        }

        private void RunQueuedActions()
        {
            while (actionQueue.Count > 0)
            {
                actionQueue.Dequeue()();
            }
        }

        private void LoadGame(DeeplinksArgs args)
        {
            var contentLoader = Resolve<IContentLoader>();
            if (contentLoader == null)
            {
                Debug.LogWarning("[SceneNavigation] No content loader in the main scene for the deeplink " + args);
                return;
            }

            loadGameDisposable?.Dispose();
            loadGameDisposable = FindDeeplinkedContent(args)
                .First()
                .SelectMany(content =>
                {
                    if (content == null)
                    {
                        Debug.LogWarning("[SceneNavigation] The deeplinked content was not found: " + args);
                        return Observable.ReturnUnit();
                    }

                    return contentLoader.LoadContent(content);
                })
                .Subscribe(_ => { }, error => Debug.LogException(error));
        }

        private IObservable<Content> FindDeeplinkedContent(DeeplinksArgs args)
        {
            if (args.gameId == ZENTATIA_GAME_ID)
            {
                var tvSource = Resolve<ITvContentSource>();
                if (tvSource == null)
                {
                    return Observable.Return<Content>(null);
                }

                return tvSource.GetLatestProgramming()
                    .Select(programming => programming.FirstOrDefault(content =>
                        content.id == args.contentId || (content.HasKeyword(Content.CONTENT_ID_KEY) && content.GetContentID() == args.contentId)));
            }

            var contentRepository = Resolve<IContentRepository>();
            if (contentRepository == null)
            {
                return Observable.Return<Content>(null);
            }

            return contentRepository.FindSpotlight()
                .SelectMany(_ => contentRepository.Find(new ContentIdSpec(args.gameId)));
        }

        /// <summary>
        /// The service from the active scene's container (which holds the ProjectContext's too).
        /// </summary>
        private static T Resolve<T>() where T : class
        {
            var sceneContext = FindObjectOfType<SceneContext>();
            var container = sceneContext != null ? sceneContext.Container : ProjectContext.Instance.Container;
            return container.TryResolve<T>();
        }
    }
}
