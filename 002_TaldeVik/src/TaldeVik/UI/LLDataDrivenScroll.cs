using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.UI
{
    public class LLDataDrivenScroll<T> : LLScrollComponent
    {
        [SerializeField] private int buffer = 3;                                                                            // extra items beyond those that fit on a page
        [SerializeField] private LayoutElement scrollElementPrefab;

        private List<LayoutElement> activeItems = new List<LayoutElement>();
        private List<ILLScrollElement<T>> scrollElements = new List<ILLScrollElement<T>>();
        private List<T> currentData = new List<T>();
        private bool prefabHasInterface;

        [SerializeField] private RectTransform childContainer;

        [Inject] private DiContainer container;

        private UnityEngine.UI.HorizontalOrVerticalLayoutGroup childContainerLayoutGroup;

        private HorizontalOrVerticalLayoutGroup _layoutGroup;
        private HorizontalOrVerticalLayoutGroup layoutGroup
        {
            get
            {
                if (_layoutGroup == null)
                {
                    if (childContainer == null)
                        childContainer = contentContainer;
                    _layoutGroup = childContainer.GetComponent<HorizontalOrVerticalLayoutGroup>();
                    
                    if (_layoutGroup == null)
                        throw new Exception("The content container must have a horizontal or vertical layout group");
                    
                    Initialize();
                }

                return _layoutGroup;
            }
        }
        
        private float spacing { get { return layoutGroup.spacing; } }
        
        private float elementDimensions { get { return horizontal ? scrollElementPrefab.minWidth : scrollElementPrefab.minHeight; } }

        private int dataCount { get { return currentData.Count; } }                                                                // how many items are in the data

        private LayoutElement frontPadding;

        private float totalSize
        {
            get
            {
                if (dataCount > 0)
                {
                    return (elementDimensions + spacing) * dataCount - spacing;
                }
                throw new System.Exception("Data driven scroll's data count cannot be zero");
            }
        }
        
        private float scrollComponentSize
        {
            get
            {
                float ret;
                if (horizontal)
                {
                    ret = scrollRectTransform.rect.width;
                }
                else
                {
                    ret = scrollRectTransform.rect.height;
                }

                return ret;
            }
        }
        
        private int totalPages
        {
            get
            {
                if (scrollComponentSize > 0)
                {
                    return Mathf.CeilToInt(totalSize / scrollComponentSize);                       // number of pages is the total size (of items) / how many items can fit in the scroll component area
                }
                throw new System.Exception("Scroll component size cannot be zero");
            }
        }
        
        private float correctedSize { get { return totalSize > scrollComponentSize ? totalSize - scrollComponentSize : totalSize; } }
        
        private float elementSizeWithSpacing { get { return elementDimensions + spacing; } }

        private float relativeSpacing { get { return correctedSize > 0 ? spacing / correctedSize : 0; } }                           // precentage of spacing over the scroll area
        
        private int visibleCount { get { return totalPages <= 0 ? 0 : Mathf.Min(Mathf.CeilToInt((float)dataCount / totalPages) + buffer, dataCount); } }
        

        private int currentMinVisible;

        private void Initialize()
        {
            currentMinVisible = 0;
            scrollRect.onValueChanged.AddListener(OnScroll);

            prefabHasInterface = scrollElementPrefab.GetComponent<ILLScrollElement<T>>() != null;                               // use the template to see if it has the interface, avoids having to check every init call

            if (childContainer == null)
                childContainer = contentContainer;
        }

        public List<LayoutElement> GetActiveItems()
        {
            return activeItems;
        }

        public void UpdateData(List<T> data)
        {
            bool hasAnyItems = data.Count > 0;
            contentContainer.gameObject.SetActive(hasAnyItems);

            if (!hasAnyItems) return;
            
            currentData = data;
            CalculateSnapPoints(data);
            currentMinVisible = GetMinVisible();

            SetContentSize();
            AddBaseItems(visibleCount);
            
            
            CalculatePadding(currentMinVisible);
            
            SwitchPageTo(currentElement.Value, false);
            

        }

        private void SetContentSize()
        {
            Vector2 size = horizontal ? new Vector2(totalSize, contentContainer.sizeDelta.y) : new Vector2(contentContainer.sizeDelta.x, totalSize);
            contentContainer.sizeDelta = size;
        }

        private int GetMinVisible()
        {
            int min = currentMinVisible;
            if (min > dataCount - visibleCount)
            {
                min = dataCount - visibleCount;
            }
            return min;
        }

        private void CalculatePadding(int element)
        {
            float frontSize = element * (elementDimensions + spacing);
            float backBegin = frontSize + (elementDimensions + spacing) * (visibleCount - 1) + spacing;
            float backSize = totalSize - Mathf.Min(backBegin, totalSize);
            
            SetLayoutGroupPadding(frontSize, backSize);
        }

        private void SetLayoutGroupPadding(float begin, float end)
        {
            if (horizontal)
            {
                frontPadding.minWidth = begin;
            }
            else
            {
                frontPadding.minHeight = begin;
            }
        }
        

        public override int ChildCount() { return currentData.Count; }
        

        private void AddBaseItems(int count)
        {
            int removeCount = activeItems.Count - count;
            
            bool hasInterface = prefabHasInterface;

            int i;

            // find which items need to be removed
            if (removeCount > 0)
            {
                for (i = 0; i < removeCount; i++)
                {
                    Destroy(activeItems[i].gameObject);
                }

                activeItems.RemoveRange(0, removeCount);
                if (hasInterface) scrollElements.RemoveRange(0, removeCount);
            }
            
            // set up the layout group of the content container
            if (childContainerLayoutGroup == null)
            {
                if (horizontal)
                {
                    UnityEngine.UI.HorizontalOrVerticalLayoutGroup h = contentContainer.gameObject.GetComponent<HorizontalLayoutGroup>();
                    if (h == null)
                    {
                        h = contentContainer.gameObject.AddComponent<HorizontalLayoutGroup>();
                    }

                    h.childForceExpandWidth = false;
                    childContainerLayoutGroup = h;
                }
                else
                {
                    UnityEngine.UI.HorizontalOrVerticalLayoutGroup v = contentContainer.gameObject.GetComponent<VerticalLayoutGroup>();
                    if (v == null)
                    {
                        v = contentContainer.gameObject.AddComponent<VerticalLayoutGroup>();
                    }
                    v.childForceExpandHeight = false;
                    childContainerLayoutGroup = v;
                }
            }

            if (frontPadding == null)
            {
                GameObject frontPaddingObj = new GameObject("FrontPadding");

                frontPadding = frontPaddingObj.AddComponent<LayoutElement>();
                frontPadding.transform.SetParent(contentContainer, false);
                frontPadding.transform.SetSiblingIndex(0);
            }


            int previousItemCount = activeItems.Count;
            for (i = 0; i < count; i++)
            {
                bool itemExists = (i < previousItemCount);
                LayoutElement item = itemExists ? activeItems[i] : container.InstantiatePrefab(scrollElementPrefab).GetComponent<LayoutElement>();

                // init the item with the correct data if it has an interface
                if (hasInterface && currentMinVisible + i < dataCount)
                {
                    ILLScrollElement<T> scrollElement = itemExists ? scrollElements[i] : item.GetComponent<ILLScrollElement<T>>();
                    scrollElement.Init(currentData[currentMinVisible + i]);
                }

                // add the item after the initialization if it did not exist before
                if (!itemExists)
                {
                    AddItemToContainer(item);
                }
            }
        }
        

        private void AddItemToContainer(LayoutElement item)
        {
            activeItems.Add(item);
            scrollElements.Add(item.GetComponent<ILLScrollElement<T>>());

            item.transform.SetParent(childContainer, false);
            item.transform.SetSiblingIndex(activeItems.Count);
        }

        /// <summary>
        /// Calculate where each page begins in relation to a minimum pos and max pos with no spacing.
        /// The normalized scroll view, (where it is between the two extremes) is calculated to match each precise beginning and end page.
        /// If a user releases their press between two of these normalized spots, it will snap to the closest one.
        /// </summary>
        /// <param name="data"></param>
        private void CalculateSnapPoints(List<T> data)
        {
            List<float> begin = new List<float>();
            List<float> end = new List<float>();

            float size = elementDimensions;

            for (int i = 0; i < data.Count; i++)
            {
                var elementBegin = i * (size + spacing);
                var elementEnd = elementBegin + size;

                // the normalized location of the element. the beginning of this page in the scroll view

                float normBegin = Mathf.Clamp(elementBegin / correctedSize, 0, 1);                                              // clamp from 0 to 1

                // the normalized location of the bottom
                // in the scroll panel where an element will
                // be entirely visible
                float addedOffset = elementEnd - scrollComponentSize;
                float normEnd = Mathf.Clamp(addedOffset / correctedSize, 0, 1);      // clamp from 0 to 1 because of screwey results when there are only a handful of elements in the table

                begin.Add(CorrectForVerticalScroll(normBegin));
                end.Add(CorrectForVerticalScroll(normEnd));
            }
            
            SetSnapPoints(begin, end);
        }
        
        private float CorrectForVerticalScroll(float pos)
        {
            return horizontal ? pos : 1 - pos;
        }
        

        /// <summary>
        /// Change the virtualized scroll items if the user scrolls to an edge.
        /// All the items are spaced the same with no extra spacing on the first or last item.
        /// This is compensated somewhat by adding padding to the layout group.
        /// </summary>
        /// <param name="value"></param>
        private void OnScroll(Vector2 value)
        {
            var normalizedPos = horizontal ? value.x : 1f - value.y;

            var pos = normalizedPos * correctedSize;
            if (pos < 0 || pos > totalSize - spacing) return;
            
            var min = Mathf.FloorToInt(pos / elementSizeWithSpacing);

            if (min != currentMinVisible)
            {
                RearrangeElements(min);
            }
        }

        /// <summary>
        /// Oldest elements go into the new positions. Data is fed into these elements to populate their UI
        /// </summary>
        /// <param name="min"></param>
        private void RearrangeElements(int min)
        {
            if (min + visibleCount > dataCount) return;

            while (Mathf.Abs(min - currentMinVisible) > 1)
            {
                int previousMin = currentMinVisible;
                RearrangeElements(min > currentMinVisible ? currentMinVisible + 1 : currentMinVisible - 1);
                if (currentMinVisible == previousMin) break;
            }
            
            int datumPos = 0;                                                                                         // oldest element, depends on the direction we are going in
            if (min > currentMinVisible)
            {
                datumPos = min + visibleCount - 1;                                                                      // moving forward, put it at the end of the list

                // shift the top element down
                LayoutElement first = activeItems[0];

                first.transform.SetSiblingIndex(childContainer.childCount - 1);
       
                if (prefabHasInterface)
                {
                    ILLScrollElement<T> scrollElement = scrollElements[0];
                    scrollElement.Init(currentData[datumPos]);

                    scrollElements.RemoveAt(0);
                    scrollElements.Add(scrollElement);
                }
                
                activeItems.RemoveAt(0);
                activeItems.Add(first);
                
            }
            else
            {
                datumPos = min;

                // shift the bottom element up
                LayoutElement last = activeItems[activeItems.Count - 1];

                last.transform.SetSiblingIndex(0);
                if (prefabHasInterface)
                {
                    ILLScrollElement<T> scrollElement = scrollElements[scrollElements.Count - 1];
                    scrollElement.Init(currentData[datumPos]);
                            
                    scrollElements.RemoveAt(scrollElements.Count - 1);
                    scrollElements.Insert(0, scrollElement);
                }
                
                activeItems.RemoveAt(activeItems.Count - 1);
                activeItems.Insert(0, last);
            }
            
            CalculatePadding(min);
            
            currentMinVisible = min;
        }
    }
}
