/*
 * A timeline of the playing media: UpdateRange shows the current time and the duration (in
 * milliseconds), Seek gives the time the viewer picked and CurrentTimelineState whether the
 * media is live, on demand or a live stream played behind its live edge.
 */
using System;

namespace TaldeVik
{
    public interface IMediaTimeLine
    {
        void UpdateRange(float currentTime, float duration);
        IObservable<float> Seek { get; }
        IObservable<TimeLineState> CurrentTimelineState { get; }
    }
}
