/*
 * Builds game data for a content item from its game and povs links, using only the first point of
 * view. The string overload finds the content by id and flattens into the Content overload. The
 * Content overload fetches the game and pov list through Api. On each combined pair it dispatches
 * the game to the store, stores its game data under the content id and registers the first pov's
 * asset bundles.
 */
using System;
using System.Linq;
using Data;
using Google.ProtocolBuffers;
using TaldeVik;
using TaldeVik.Core;
using TaldeVik.Data;
using TaldeVik.Data.Repositories;
using TaldeVik.Security;
using SolveTor;
using Redux;
using UnityEngine;
using UniRx;
using Zenject;

namespace Data.Repositories
{
    public class ZENTATIAGameModelBuilder : IModelBuilder
    {
        [Inject]
        private IContentRepository contentRepository;

        [Inject]
        private IGameDataRepository gameDataRepository;

        [Inject]
        private IAssetBundleRepository assetBundleRepository;

        [Inject]
        private Store store;

        public IObservable<bool> Build(Content content)
        {
            string gameUrl = content.urls.FirstOrDefault(urlAsset => urlAsset.rel == Content.GameUrl)?.href;
            string povsUrl = content.urls.FirstOrDefault(urlAsset => urlAsset.rel == Content.PovsUrl)?.href;

            IObservable<Game> getGameStatus = Api.GetGame(gameUrl);
            IObservable<GamePOV[]> getPovsMetadata = Api.GetPovs(povsUrl);

            // The selector runs once both requests have emitted and again on each later emission
            // from either, repeating the dispatch and the stores each time.
            return getGameStatus.CombineLatest(getPovsMetadata, (games, povs) =>
            {
                store.Dispatch(new TaldeVik.ApplicationActions.SetCurrentGame
                {
                    CurrentGame = games
                });

                BaseGameData gameData = games.game;
                gameData.id = content.id;
                gameDataRepository.Add(gameData);

                // With no povs, nothing is registered; otherwise the content id is passed as both
                // the content and the pov part of the key, so lookups for this content pass the
                // content id twice.
                if (povs.Length > 0)
                {
                    GamePOV pov = povs[0];
                    assetBundleRepository.AddForContent(pov.unity_assets, content.id, content.id);
                }

                return true;
            });
        }

        public IObservable<bool> Build(string id)
        {
            // SelectMany hands each found content to the Content overload; if the lookup emits
            // null, that null reaches Build(Content).
            return contentRepository.Find(new ContentIdSpec(id)).SelectMany(Build);
        }
    }
}
