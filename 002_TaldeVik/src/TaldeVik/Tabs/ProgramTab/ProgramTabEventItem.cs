/*
 * Shows one row of the program event list: the event name, a 12-hour start time and a background
 * colour that alternates with the row index. The nested Pool recycles rows.
 */
using TaldeVik.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabEventItem : MonoBehaviour, IElementEventItem
    {
        [SerializeField] public TextMeshProUGUI eventName;
        [SerializeField] public TextMeshProUGUI startTime;

        [SerializeField] private Image background;

        [SerializeField] private Color oddColor;
        [SerializeField] private Color evenColor;


        public RectTransform RectTransform { get { return transform as RectTransform; } }

        public class Pool : ScrollElementPool<ProgramTabEventItem>
        { }

        public void Clear()
        {
            eventName.SetText(string.Empty);
            startTime.SetText(string.Empty);
        }


        public void Receive(ProgramTabEventData item)
        {
            // A null item leaves the row's previous texts and colour in place.
            if (item == null)
            {
                return;
            }

            eventName.text = item.name;

            // The parse relies on the string form putting the hour at characters 11-12 and the
            // minutes at 14-15. Hour 00 gives "12:mm AM", 09 gives "9:mm AM", 12 gives "12:mm PM"
            // and 15 gives "3:mm PM".
            string startsAt = item.starts_at.ToString();
            int hourDigit = Int32.Parse(startsAt.Substring(11, 2));
            string hour = (hourDigit == 0 ? 12 : hourDigit) + ":" + startsAt.Substring(14, 2) + " AM";
            if (hourDigit >= 12)
            {
                if (hourDigit > 12)
                    hourDigit = hourDigit - 12;
                hour = hourDigit + ":" + startsAt.Substring(14, 2) + " PM";
            }
            startTime.text = hour;

            // Even indexes get evenColor and odd indexes get oddColor.
            background.color = (item.index % 2 == 0) ? evenColor : oddColor;
        }
    }
}
