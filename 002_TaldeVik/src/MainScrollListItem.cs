/*
 * Fills one pooled scroll-list row from a Results entry: its two team names, a formatted date and
 * the match URL. Clicking the row's button dispatches that URL to the shared DataRoomState.
 */
using System;
using System.Globalization;
using TaldeVik.UI;
using TaldeVik.States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public interface IElementItem
{
}

public class ElementItem : MonoBehaviour, IElementItem, IDataScrollElement<Results>
{
    [SerializeField]
    private TextMeshProUGUI dateTimeText;
    
    [SerializeField]
    private TextMeshProUGUI opponentA;
    
    [SerializeField]
    private TextMeshProUGUI opponentB;

    [SerializeField] private Button matchDetailsData;

    [Inject] private DataRoomState dataRoomResultState;

    [Inject] private Redux.Store store;
    
    private string matchDataUrl = string.Empty;
    
    public class Pool : ScrollElementPool<ElementItem> {}

    void Start()
    {
        // The listener reads matchDataUrl at click time, so a pooled row reused through Receive
        // dispatches the URL it was last given.
        matchDetailsData.onClick.AddListener(() =>
        {
            store.Dispatch(new TaldeVik.States.DataRoomUIActions.SetMatchUrl(matchDataUrl), dataRoomResultState);
        });
    }
    
    public RectTransform RectTransform
    {
        get { return transform as RectTransform; }
    }

    public void Clear()
    {
    }

    public void Receive(Results item)
    {
        opponentA.SetText(item.teams[0].name);
        opponentB.SetText(item.teams[1].name);
        
        DateTime scheduledDate;
        dateTimeText.text = string.Empty;
        // For example, 15 June 2020 21:15 formats with "r" as "Mon, 15 Jun 2020 21:15:00 GMT", and
        // Substring(5, 11) keeps "15 Jun 2020". If parsing fails, the text stays empty.
        if (DateTime.TryParse(item.scheduledAt, out scheduledDate))
        {
            CultureInfo cultureInfo = new CultureInfo("fr-FR");
            string val = scheduledDate.ToString("r", cultureInfo);
            string title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(val);
            dateTimeText.text = title.Substring(5, 11) + "   " + scheduledDate.ToString("h:mm tt", cultureInfo);
        }

        matchDataUrl = item.matchURL;
    }
}
