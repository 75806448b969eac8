/*
 * Hides one set of objects when the ScrollRect is within delta of normalized position 0 and
 * another set when it is within delta of 1, and shows each set again once the position moves away.
 * The axis follows the ScrollRect's horizontal flag, and Start applies the state for the initial
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.UI
{
    public class ScrollObjectDisabler : MonoBehaviour
    {
        [SerializeField] private float delta;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private List<GameObject> disableOnZero;
        
        [SerializeField] private List<GameObject> disableOnOne;

        /// <summary>
        /// Remember the last applied state so SetActive runs only when that state changes.
        /// </summary>
        bool disabledOnZero;
        bool disabledOnOne;


        private void Awake()
        {
            scrollRect.onValueChanged.AddListener(OnScroll);
        }

        private void Start()
        {
            OnScroll(scrollRect.normalizedPosition);
        }

        private void OnScroll(Vector2 value)
        {
            var pos = GetPosition(scrollRect, value);
            var diffFromZero = Mathf.Abs(pos);
            var diffFromOne = Mathf.Abs(1-pos);
            // Example with delta 0.05: a position of 0.02 hides disableOnZero, and 0.5 shows it
            // again. A distance exactly equal to delta changes nothing.
            if (diffFromZero > delta && disabledOnZero)
            {
                disabledOnZero = false;
                disableOnZero.ForEach(obj=> obj.SetActive(true));
            }
            else if (diffFromZero < delta && !disabledOnZero)
            {
                disabledOnZero = true;
                disableOnZero.ForEach(obj=> obj.SetActive(false));
            }
            
            if (diffFromOne > delta&& disabledOnOne)
            {
                disabledOnOne = false;
                disableOnOne.ForEach(obj=> obj.SetActive(true));
            }
            else if (diffFromOne < delta && !disabledOnOne)
            {
                disabledOnOne = true;
                disableOnOne.ForEach(obj=> obj.SetActive(false));
            }
                
        }

        private void OnDestroy()
        {
            scrollRect.onValueChanged.RemoveListener(OnScroll);
        }


        float GetPosition(ScrollRect rect, Vector2 pos)
        {
            // Reads x when horizontal scrolling is enabled, otherwise y.
            return rect.horizontal ? pos.x : pos.y;
        }
    }
}
