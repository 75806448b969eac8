/*
 * A pooled row of the per-category results list, showing rank, organisation name and flag, athlete
 * name and value. Receive fills the row from one ResultsInfoTab entry, and Clear blanks the texts
 * so a recycled row shows nothing stale. Rows alternate between two dark background shades through
 * one flag shared by every row instance.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TaldeVik.UI;
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    public class ResultInfoElementItem : MonoBehaviour, IResultInfoListItem
    {
        #region Public Field
        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }
        #endregion
        #region Seriliazaed Field
        [SerializeField] private TextMeshProUGUI rank;
        [SerializeField] private TextMeshProUGUI countryName;
        [SerializeField] private URLImage countryFlag;
        [SerializeField] private Text athelete;
        [SerializeField] private TextMeshProUGUI time;
        #endregion
        #region Private Field
        /// <summary>
        /// The flag is static, so the alternation follows the order in which any rows receive data,
        /// not each row's own history.
        /// </summary>
        private static bool isBackgroundColor = false;
        #endregion
        #region Lifecycle Method
        void Start()
        {
            // Any row's Start resets the shared flag, so the next Receive after it uses the
            // lighter shade.
            isBackgroundColor = false;
        }
        #endregion
        #region Controller Method
        public void Clear()
        {
            rank.SetText(string.Empty);
            countryName.SetText(string.Empty);
            athelete.text = string.Empty;
            time.SetText(string.Empty);
        }
        public void Receive(ResultsInfoTab infoEvent)
        {
            if(infoEvent.rank != string.Empty)
            {
                rank.text = infoEvent.rank;
            }
            else
            {
                rank.text = "-";
            }
            countryName.text = infoEvent.organization_name;
            // Only an entry with exactly one athlete shows a name. Entries with several athletes,
            // or none, leave it blank.
            if(infoEvent.athletes.Length==1)
            {
                athelete.text = infoEvent.athletes[0].name;
            }
            else
            {
                athelete.text = string.Empty;
            }
            time.text = infoEvent.value.ToString();
            countryFlag.SetImage(infoEvent.organization_flag_url);
            if (isBackgroundColor)
            {
                gameObject.GetComponent<Image>().color = new Color32(36, 36, 44, 255);
            }
            else
            {
                gameObject.GetComponent<Image>().color = new Color32(45, 45, 53, 255);
            }
            isBackgroundColor = !isBackgroundColor;
        }

        #endregion
        #region DataModelPool
        public class Pool : ScrollElementPool<ResultInfoElementItem>
        {

        }
        #endregion
    }
}
