/*
 * A source of the videos shown on a screen, with the screen calibration they are shown with;
 * implemented by MosaicVideo.
 */
using System;
using System.Collections.Generic;
using SolveTor;

namespace TaldeVik.Environment
{
    public interface IVideoSource
    {
        IObservable<IEnumerable<VideoData>> GetVideos();
        GamePOVScreen CalibrationSettings { get; }
    }
}
