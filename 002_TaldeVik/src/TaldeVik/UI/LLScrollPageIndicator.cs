/*
 * Shows one indicator per page of the scroll component and moves a single active marker onto the
 * page that holds currentElement. The indicators are created on the first currentElement
 * notification, which arrives when Start subscribes. Each later change moves the marker at the end
 * of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace TaldeVik.UI
{
    public class LLScrollPageIndicator : MonoBehaviour
    {
        [SerializeField] private RectTransform scrollIndicatorPrefab;
        [SerializeField] private RectTransform activeIndicatorPrefab;
        
        private List<RectTransform> indicators;
        private RectTransform activeIndicator;

        [SerializeField] private LLScrollComponent scrollComponent;

        void Start()
        {
              scrollComponent.currentElement.Subscribe(OnSetCurrent);
        }


        private void OnSetCurrent(int current)
        {
            if(activeIndicator == null)
                SetupIndicators();
            
            StartCoroutine(SetActive(current));
        }

        IEnumerator SetActive(int current)
        {
            // Waiting until the end of the frame lets layout place new indicators before their
            // positions are read.
            yield return new WaitForEndOfFrame();
            // Maps an element to its page: with 3 per page, element 5 is on page 1.
            var pageNo = current / (scrollComponent.elementsInOnePage);
            var page = indicators[pageNo];
            activeIndicator.position = page.position;
        }
        

        void SetupIndicators()
        {
            var childCount = scrollComponent.ChildCount();
            // Ceiling division: 7 children at 3 per page give (7 + 2) / 3 = 3 pages. The page
            // count stays at the child count seen during this first setup.
            var totalNumOfPages = (childCount + scrollComponent.elementsInOnePage - 1) / scrollComponent.elementsInOnePage;
            indicators = new List<RectTransform>();
            for (int i = 0; i < totalNumOfPages; i++)
            {
                var page = Instantiate(scrollIndicatorPrefab, transform, false);
                indicators.Add(page);
            }
            
            activeIndicator = Instantiate(activeIndicatorPrefab, transform, false);
            var activeLayoutElement = activeIndicator.gameObject.AddComponent<LayoutElement>();
            // Kept out of layout so it can be placed by position over an indicator.
            activeLayoutElement.ignoreLayout = true;
        }
        
    }
}
