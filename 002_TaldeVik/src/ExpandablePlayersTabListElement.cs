/*
 * Holds one player row's texts, striped background and toggle, and exposes its RectTransform to
 * the scroller through IScrollElement.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TaldeVik.UI;

public class ExpandablePlayersTabListElement : MonoBehaviour, IScrollElement
{
    public TextMeshProUGUI numberText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI metaText;
    public GameObject darkBackground;
    
    public RectTransform RectTransform => rectTransform;
    [SerializeField] private RectTransform rectTransform;
    public Toggle button;
}
