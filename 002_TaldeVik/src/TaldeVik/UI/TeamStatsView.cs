/*
 * Shows a live home-versus-away team stat comparison. Receive takes one live stats record, fills
 * names, team cards and bar colors, then RefreshTeamStats writes each stat's text and, for all but
 * points, a pair of fill values and colors. Percentage stats use the feed's shooting percentages
 * as fill, while count stats use each side's share of the combined total. Clear puts every text
 * back to a dash and every card to its default image. Receive stores the colors in fields that
 * RefreshTeamStats reads, so they must be set first.
 */
using TaldeVik.Customization;
using TaldeVik.Data;
using TaldeVik.Environment;
using TaldeVik.Utils;
using SolveTor.BrilaRenBasketballStatsAPI;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;
using Color = UnityEngine.Color;

namespace TaldeVik.UI
{
    public class TeamStatsView : MonoBehaviour, ITeamStatsReceiver
    {
        [SerializeField]
		private Texture2D defaultCard;
        [SerializeField]
        private TextMeshProUGUI homeTeamName;
        [SerializeField]
        private TextMeshProUGUI awayTeamName;
        [SerializeField]
        private Core.URLImage homeTeamCard;
        [SerializeField]
        private Core.URLImage awayTeamCard;
        [SerializeField]
        private TeamStatsFieldDisplay points;
        [SerializeField]
        private TeamStatsFieldDisplay fieldGoalsPercentage;
        [SerializeField]
        private TeamStatsFieldDisplay freeThrows;
        [SerializeField]
        private TeamStatsFieldDisplay freeThrowsPercentage;
        [SerializeField]
        private TeamStatsFieldDisplay threePointsFgPercentage;
        [SerializeField]
        private TeamStatsFieldDisplay rebounds;
        [SerializeField]
        private TeamStatsFieldDisplay offRebounds;
        [SerializeField]
        private TeamStatsFieldDisplay turnovers;
        [SerializeField]
        private TeamStatsFieldDisplay fastBreakPts;
        [SerializeField]
        private TeamStatsFieldDisplay ptsInPaint;

        /// <summary>
        /// Placeholder that Clear writes in place of team names.
        /// </summary>
        private const string ClearValue = "-";
        private Color homeColor;
        private Color awayColor;

        public void Receive(BrileVexGameLiveStatsDataClass item)
        {
            homeTeamCard.SetImage(item.Home.Images.TeamCard);
            awayTeamCard.SetImage(item.Away.Images.TeamCard);

			homeTeamName.text = item.Home.Team.abbreviation;
            awayTeamName.text = item.Away.Team.abbreviation;

            // Each team's bar color is its secondary color when useSecondaryColor is set,
            // otherwise its primary; both are parsed from the team data.
            homeColor = item.Home.Team.useSecondaryColor ? item.Home.Team.secondaryColor.ParseColor() : item.Home.Team.primaryColor.ParseColor();
            awayColor = item.Away.Team.useSecondaryColor ? item.Away.Team.secondaryColor.ParseColor() : item.Away.Team.primaryColor.ParseColor();
            
			// Runs after the colors above are stored, since every SetFillColor call reads them.
			RefreshTeamStats(item);
        }

        /// <summary>
        /// Resets text and images only; the bar colors stay as set by the last Receive.
        /// </summary>
        public void Clear()
        {
            homeTeamName.text = ClearValue;
            awayTeamName.text = ClearValue;
            
			homeTeamCard.SetToDefaultImage();
	        awayTeamCard.SetToDefaultImage();

			points.ClearTeamStats();
            fieldGoalsPercentage.ClearTeamStats();
            freeThrows.ClearTeamStats();
            freeThrowsPercentage.ClearTeamStats();
            threePointsFgPercentage.ClearTeamStats();
            rebounds.ClearTeamStats();
            offRebounds.ClearTeamStats();
            turnovers.ClearTeamStats();
            fastBreakPts.ClearTeamStats();
            ptsInPaint.ClearTeamStats();
        }

        void RefreshTeamStats(BrileVexGameLiveStatsDataClass item)
        {
            // Points get only their values, with no fill or color.
            points.SetTeamStats(item.Home.TeamStats.Points, item.Away.TeamStats.Points);

            fieldGoalsPercentage.SetTeamStats(RetrieveTeamFgStat(item.Home), RetrieveTeamFgStat(item.Away));
            // Percentage rows pass the feed's percentages straight to SetFill, unlike count rows.
            fieldGoalsPercentage.SetFill(item.Home.Shooting.Percentage.FG, item.Away.Shooting.Percentage.FG);
            fieldGoalsPercentage.SetFillColor(homeColor, awayColor);

            // Free throws show made-attempted text, but the bar uses the free throw percentage,
            // the same fill as the next row.
            freeThrows.SetTeamStats(RetrieveTeamFTStat(item.Home), RetrieveTeamFTStat(item.Away));
            freeThrows.SetFill(item.Home.Shooting.Percentage.FT, item.Away.Shooting.Percentage.FT);
            freeThrows.SetFillColor(homeColor, awayColor);
			
            freeThrowsPercentage.SetTeamStats(RetrieveTeamFTStatPercentage(item.Home), RetrieveTeamFTStatPercentage(item.Away));
            freeThrowsPercentage.SetFill(item.Home.Shooting.Percentage.FT, item.Away.Shooting.Percentage.FT);
            freeThrowsPercentage.SetFillColor(homeColor, awayColor);

            threePointsFgPercentage.SetTeamStats(RetrieveTeam3FGStat(item.Home), RetrieveTeam3FGStat(item.Away));
            threePointsFgPercentage.SetFill(item.Home.Shooting.Percentage.ThreePoint, item.Away.Shooting.Percentage.ThreePoint);
            threePointsFgPercentage.SetFillColor(homeColor, awayColor);

            rebounds.SetTeamStats(RetrieveTeamReboundStat(item.Home), RetrieveTeamReboundStat(item.Away));
            // Count rows fill with each side's share of the total, e.g. 30 home and 20 away
            // rebounds give 0.6 and 0.4; the second call swaps the arguments to get the away
            // share.
            rebounds.SetFill(CombineAndNormalize(item.Home.TeamStats.Rebounds, item.Away.TeamStats.Rebounds), CombineAndNormalize(item.Away.TeamStats.Rebounds, item.Home.TeamStats.Rebounds));
            rebounds.SetFillColor(homeColor, awayColor);

            offRebounds.SetTeamStats(RetrieveTeamOffReboundStat(item.Home), RetrieveTeamOffReboundStat(item.Away));
            offRebounds.SetFill(CombineAndNormalize(item.Home.TeamStats.ReboundsOffensive, item.Away.TeamStats.ReboundsOffensive),
                CombineAndNormalize(item.Away.TeamStats.ReboundsOffensive, item.Home.TeamStats.ReboundsOffensive));
            offRebounds.SetFillColor(homeColor, awayColor);

            turnovers.SetTeamStats(item.Home.TeamStats.Turnovers, item.Away.TeamStats.Turnovers);
            turnovers.SetFill(CombineAndNormalize(item.Home.TeamStats.Turnovers, item.Away.TeamStats.Turnovers), CombineAndNormalize(item.Away.TeamStats.Turnovers, item.Home.TeamStats.Turnovers));
            turnovers.SetFillColor(homeColor, awayColor);

            fastBreakPts.SetTeamStats(item.Home.TeamStats.PointsFastBreak, item.Away.TeamStats.PointsFastBreak);
            fastBreakPts.SetFill(CombineAndNormalize(item.Home.TeamStats.PointsFastBreak, item.Away.TeamStats.PointsFastBreak),
                CombineAndNormalize(item.Away.TeamStats.PointsFastBreak, item.Home.TeamStats.PointsFastBreak));
            fastBreakPts.SetFillColor(homeColor, awayColor);

			 ptsInPaint.SetTeamStats(item.Home.TeamStats.PointsInPaint, item.Away.TeamStats.PointsInPaint);
            ptsInPaint.SetFill(CombineAndNormalize(item.Home.TeamStats.PointsInPaint, item.Away.TeamStats.PointsInPaint), 
                CombineAndNormalize(item.Away.TeamStats.PointsInPaint, item.Home.TeamStats.PointsInPaint));
            ptsInPaint.SetFillColor(homeColor, awayColor);
        }

        /// <summary>
        /// P1 multiplies by 100 and keeps one decimal, e.g. 0.456 shows as 45.6 with a
        /// culture-dependent percent sign.
        /// </summary>
        static string RetrieveTeamFgStat(BrileVexGameTeamCombinedStats team)
        {
            return team.Shooting.Percentage.FG.ToString("P1");
        }

        string RetrieveTeam3FGStat(BrileVexGameTeamCombinedStats team)
        {
            return team.Shooting.Percentage.ThreePoint.ToString("P1");
        }

        /// <summary>
        /// Joins made and attempted with a hyphen, e.g. 14 and 18 give 14-18.
        /// </summary>
        string RetrieveTeamFTStat(BrileVexGameTeamCombinedStats team)
        {
            return team.TeamStats.FTMade + "-" + team.TeamStats.FTAttempted;
        }

        string RetrieveTeamFTStatPercentage(BrileVexGameTeamCombinedStats team)
        {
            return team.Shooting.Percentage.FT.ToString("P1");
        }

        string RetrieveTeamReboundStat(BrileVexGameTeamCombinedStats team)
        {
            return team.TeamStats.Rebounds.ToString();
        }

        string RetrieveTeamOffReboundStat(BrileVexGameTeamCombinedStats team)
        {
            return team.TeamStats.ReboundsOffensive.ToString();
        }

        /// <summary>
        /// Returns value1's share of value1 plus value2. The float cast before adding avoids
        /// integer division, and a zero total returns 0 for both sides rather than dividing by
        /// zero.
        /// </summary>
        static float CombineAndNormalize(int value1, int value2)
        {
            var divisor = (float) value1 + value2;
            return divisor != 0f ? value1 / divisor : 0;
        }
    }
}
