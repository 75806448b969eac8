/*
 * What a media timeline shows: a live stream at its live edge, on-demand media, or a live stream
 * that was rewound behind its live edge.
 */
namespace TaldeVik
{
    public enum TimeLineState
    {
        LIVE,
        VOD,
        REWINDED_LIVE
    }
}
