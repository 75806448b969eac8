/*
 * Fills one player row from a PlayerInfo: the full name, the number prefixed with "#", and the
 * total power index. It then colours the number's background and text with the home colours when
 * the player's side is "HOME" in any letter case; every other side gets the away colours. Each UI
 * reference may be left unassigned: text updates go through TextUtils, which skips null fields,
 * and the colour steps check their targets first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.ValviviaPlayerIndex
{
    public class PlayerInfoView : MonoBehaviour, TaldeVik.Customization.IReceiver<PlayerInfo>
    {
        [SerializeField]
        private Text _playerName;
        [SerializeField]
        private Text _number;
        [SerializeField]
        private Text _powerIndex;
        [SerializeField]
        private Image _numberContainer;
        [SerializeField]
        private Color _homeTeamColor;
        [SerializeField]
        private Color _awayTeamColor;
        [SerializeField]
        private Color _homeTeamTextColor;
        [SerializeField]
        private Color _awayTeamTextColor;

        int _id;
        public int ID
        {
            get { return _id; }
        }

        public void Receive(PlayerInfo item)
        {
            TextUtils.SetText(_playerName, item.FullName);
            TextUtils.SetText(_number, "#" + item.PlayerBio.number.ToString());
            TextUtils.SetText(_powerIndex, item.TotalPowerIndex.ToString());

            if (_numberContainer != null)
            {
                Color color = item.PlayerBio.side.ToUpper() == "HOME" ? _homeTeamColor : _awayTeamColor;
                // The colour is rebuilt from its four components, so the serialized alpha is kept
                // as it is.
                _numberContainer.color = new Color(color.r, color.g, color.b, color.a);
            }

            if (_number != null)
            {
                Color color = item.PlayerBio.side.ToUpper() == "HOME" ? _homeTeamTextColor : _awayTeamTextColor;
                _number.color = new Color(color.r, color.g, color.b, color.a);
            }
        }
    }
}
