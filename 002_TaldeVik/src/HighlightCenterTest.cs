/*
 * Debug component that builds a highlight center from two inspector-set feed URLs, on Start or
 * from the inspector button.
 */
using TaldeVik.Analytics;
using TaldeVik.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

public class HighlightCenterTest : MonoBehaviour
{
    [SerializeField] private string url;
    [SerializeField] private string categoryURL;

    [Inject] private TaldeVik.HighlightCenter.HighlightCenter.Factory highlightCenterFactory;

    [Button]
    void Start() 
    {
        highlightCenterFactory.Create(categoryURL,url, transform);
    }
}
