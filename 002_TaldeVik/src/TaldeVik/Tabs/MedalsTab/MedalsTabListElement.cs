/*
 * Displays one row of the medals table: MedalsTabListElement fills its text fields and flag image
 * from a MedalsData item and colours its background by row parity. It can be reset for reuse, and
 * the nested Pool type provides instances for the scroll list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TaldeVik.Tabs.MedalsTab.MedalsTab;

namespace TaldeVik.Tabs.MedalsTab
{
    public class MedalsTabListElement : MonoBehaviour, IMedalsListItem
    {
        /// <summary>
        /// Null if this object's transform is not a RectTransform, because of the as cast.
        /// </summary>
        public RectTransform RectTransform { get { return this.transform as RectTransform; } }

        public TextMeshProUGUI rankText;
        public TextMeshProUGUI countryText;
        public Core.URLImage countryFlag;
        public TextMeshProUGUI goldText;
        public TextMeshProUGUI silverText;
        public TextMeshProUGUI bronzeText;
        public TextMeshProUGUI totalText;

        [SerializeField] private Image backgroundImage;
        [SerializeField] private Color32 evenColor;
        [SerializeField] private Color32 oddColor;

        private string placeHolder = "https://flags.fmcdn.net/data/flags/w580/is.png";

        /// <summary>
        /// Empties every text and shows the placeholder flag instead of leaving the last row's
        /// flag.
        /// </summary>
        public void Clear()
        {
            rankText.text = string.Empty;
            goldText.text = string.Empty;
            silverText.text = string.Empty;
            bronzeText.text = string.Empty;
            countryText.text = string.Empty;
            totalText.text = string.Empty;
            countryFlag.SetImage(placeHolder);
        }

        public void Receive(MedalsData item)
        {
            // An index of true, as set for rows 0, 2, 4..., picks evenColor; false picks oddColor.
            backgroundImage.color = !item.index ? oddColor : evenColor;
            rankText.text = item.rank;
            goldText.text = item.gold;
            silverText.text = item.silver;
            bronzeText.text = item.bronze;
            countryText.text = item.organization_name;
            totalText.text = item.total;
            countryFlag.SetImage(item.organization_flag_url);
        }

        public class Pool : UI.ScrollElementPool<MedalsTabListElement>
        {
        }
    }
}
