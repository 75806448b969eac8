/*
 * A view of a basketball game's team statistics: LiveStatsController hands it each live-stats document
 * and clears it when the content changes.
 */
using SolveTor.BrilaRenBasketballStatsAPI;

namespace TaldeVik.UI
{
    public interface ITeamStatsReceiver
    {
        void Receive(BrileVexGameLiveStatsDataClass item);
        void Clear();
    }
}
