/*
 * Declares UiSource, which holds a rig path, and MosaicVideo, a video source that loads a game's
 * mosaic video list from its mosaic_url through MosaicRepository and keeps it in cachedList.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Data.Repositories;
using TaldeVik.VideoMosaic;
using SolveTor;
using UniRx;
using UnityEngine;

namespace TaldeVik.Environment
{
    public class UiSource
    {
        public string RigPath { get; set; }
    }

    public class MosaicVideo : IVideoSource
    {
        private readonly MosaicRepository mosaicRepository;

        private readonly Game game;

        private IEnumerable<VideoData> cachedList;

        public MosaicVideo(MosaicRepository mosaicRepository, Game game)
        {
            this.mosaicRepository = mosaicRepository;
            this.game = game;
        }

        public IObservable<IEnumerable<VideoData>> GetVideos()
        {
            // Once the Load callback has filled cachedList, later calls reuse it without asking
            // the repository again.
            if (cachedList != null)
            {
                return Observable.Return(cachedList);
            }

            mosaicRepository.Load(game.game.mosaic_url, false, (data) => { cachedList = data.videoDataList; }, null);
            return Observable.Return(cachedList);
        }

        public GamePOVScreen CalibrationSettings { get; }
    }
}
