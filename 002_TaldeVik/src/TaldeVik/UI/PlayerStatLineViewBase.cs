/*
 * Common base for a player stat row: it accepts both the box score and the player record, can be
 * emptied for reuse, and has a background image that is switched on or off to shade alternate
 * rows.
 */
using TaldeVik.Customization;
using SolveTor.BrilaRenBasketballStatsAPI;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
    public abstract class PlayerStatLineViewBase : MonoBehaviour, IReceiver<BrileVexGamePlayerBoxscore>, IReceiver<BrileVexPlayer>
    {
        [SerializeField]
        private Image background;
        public void SetBackground(bool show)
        {
            background.enabled = show;
        }

        public abstract void ClearLine();
        public abstract void Receive(BrileVexGamePlayerBoxscore item);
        public abstract void Receive(BrileVexPlayer item);
    }
}
