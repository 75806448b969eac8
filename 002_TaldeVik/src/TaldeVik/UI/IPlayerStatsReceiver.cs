/*
 * A view of a basketball game's player statistics: LiveStatsController hands it each live-stats document
 * and clears it when the content changes.
 */
using SolveTor.BrilaRenBasketballStatsAPI;

namespace TaldeVik.UI
{
    public interface IPlayerStatsReceiver
    {
        void Receive(BrileVexGameLiveStatsDataClass data);
        void Clear();
    }
}
