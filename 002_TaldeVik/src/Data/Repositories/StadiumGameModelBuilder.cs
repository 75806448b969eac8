/*
 * Resolves a content item by id and turns its game and point-of-view metadata into repository
 * entries. Build looks the content up in the content repository, reads the game and povs links
 * from its url list, and fetches both through Api. The game stream is replayed and
 * reference-counted, so the store dispatch and the combine share one upstream subscription. Each
 * combined game and povs pair stores the game data. Then, for every pov, it appends a ContentVideo
 * to the content, registers the pov's asset bundles and stores its calibration group, all keyed by
 * content id plus pov id.
 */
using System;
using System.Linq;
using TaldeVik;
using TaldeVik.Data;
using TaldeVik.Data.Model;
using TaldeVik.Data.Repositories;
using Redux;
using UnityEngine;
using UniRx;
using UniRx.Diagnostics;
using Zenject;

namespace Data.Repositories
{
    public class StadiumGameModelBuilder : IModelBuilder
    {
        [Inject]
        private IContentRepository contentRepository;

        [Inject]
        private IGameDataRepository gameDataRepository;

        [Inject]
        private IAssetBundleRepository assetBundleRepository;

        [Inject]
        private ICalibrationGroupRepository calibrationGroupRepository;

        [Inject]
        private Store store;

        public IObservable<bool> Build(string contentId)
        {
        	Debug.Log("WAT");
            return contentRepository.Find(new ContentIdSpec(contentId))
                .Debug("Before Select Many")
                .SelectMany(content =>
                {
                    // The null-conditional access gives a null url when no entry has the matching
                    // rel, and that null is passed on to Api as is.
                    string gameUrl = content.urls.FirstOrDefault(urlAsset => urlAsset.rel == Content.GameUrl)?.href;
                    string povsUrl = content.urls.FirstOrDefault(urlAsset => urlAsset.rel == Content.PovsUrl)?.href;

                    // Replay(1).RefCount() lets the dispatch subscription below and the
                    // CombineLatest share one upstream subscription, and a later subscriber still
                    // receives the last game emitted.
                    var getGameStatus = Api.GetGame(gameUrl).Replay(1).RefCount();
                    var getPovsMetadata = Api.GetPovs(povsUrl);

                    getGameStatus.Subscribe(game =>
                    {
                        store.Dispatch(new TaldeVik.ApplicationActions.SetCurrentGame()
                        {
                            CurrentGame = game
                        });
                    });

                    // CombineLatest runs the selector once both requests have emitted, and again
                    // whenever either of them emits after that.
                    return getGameStatus.Debug("COMBINE").CombineLatest(getPovsMetadata, (game, povs) =>
                    {
                        var gameData = game.game;
                        // The game's id is overwritten with the content id so GameDataRepository,
                        // which keys by id, stores it under the content it came from.
                        gameData.id = content.id;
                        gameDataRepository.Add(gameData);

                        Debug.Log("Added to game data" + povs.Length);

                        foreach (var pov in povs)
                        {
                            var povId = pov.ID;
                            var contentVideo = new TaldeVik.Data.Repositories.ContentVideo()
                            {
                                ContentId = content.id,
                                VideoId = povId,
                                Type = "180",
                                Videos = pov.videoDataList
                            };
                            content.ContentVideos.Add(contentVideo);
                            Debug.Log("Added video content");

                            // The asset bundles are keyed by content id plus pov id, and a second
                            // registration for the same key is ignored by the asset-bundle
                            // repository.
                            assetBundleRepository.AddForContent(pov.unity_assets, contentId, povId);

                            var calibrationGroup = new CalibrationGroup
                            {
                                Id = povId,
                                Pins = pov.pins,
                                Screen = pov.screen,
                            };

                            // The calibration repository keys by content id plus the group Id,
                            // which is the pov id here, so a later pass replaces the earlier
                            // group.
                            calibrationGroupRepository.AddForContent(calibrationGroup, contentId);

                            Debug.Log("done");
                        }

                        // The value only marks that one combined pass finished; this selector
                        // returns true on every pass.
                        return true;
                    });
                });
        }
    }
}
