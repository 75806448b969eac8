/*
 * Shows a match winner's name or names with the same formatting as SetPlayerNames, but without
 * winner checks. The second label is filled only for a two-player team, and Reset skips it when it
 * is unassigned.
 */
using TaldeVik;
using TaldeVik.Customization;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SolveTor.WelnoNexTennisDataAPI;

namespace Taldevik.Series
{
    public class SetWinnerNames : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI playerName1;
        [SerializeField] private TextMeshProUGUI playerName2;

        public void Receive(RGTeamDataClass team)
        {
            if (team.players.Length > 0)
            {
                // first_name must be non-empty, because its first character is read for the
                // initial.
                string detail = team.players[0].first_name[0] + "." + team.players[0].last_name;
                if (team.seed != 0)
                {
                    detail += " [" + team.seed + "]";
                }
                playerName1.SetText(detail);
            }

            if (team.players.Length == 2)
            {
                // As in SetPlayerNames, the second name passes through gameObject.name, which
                // renames this GameObject.
                gameObject.name = team.players[1].first_name[0] + "." + team.players[1].last_name;
                if (team.seed != 0)
                {
                    gameObject.name += " [" + team.seed + "]";
                }
                playerName2.SetText(gameObject.name);
            }
        }

        public void Reset()
        {
            playerName1.SetText(string.Empty);
            if (playerName2)
            {
                playerName2.SetText(string.Empty);
            }
        }
    }
}
