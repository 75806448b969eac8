/*
 * A scroll view that shows one page at a time, asking the IPageProvider for the page at each
 * index: once injected and enabled it shows the first page, NextPage and PreviousPage (the
 * pagination buttons) move one page within the provider's NumberOfPages. Each move places the new
 * page one spacing further along, scrolls the content to it, tells OnActivePageChanged and hands
 * the previous page back to the provider. Reset hands back the page shown and puts a fresh first
 * page in its place, without a page change (the provider fills the page it made last).
 */
using UnityEngine;
using Zenject;

namespace Demo
{
    public class PagedScrollRectLL : MonoBehaviour
    {
        public delegate void ActivePageChanged(RectTransform activePage, int activePageIndex, RectTransform previousPage, int previousPageIndex);

        public event ActivePageChanged OnActivePageChanged;

        [SerializeField]
        private RectTransform content = default;

        [Inject]
        private IPageProvider pageProvider;

        private RectTransform activePage;
        private int activePageIndex = -1;

        public int ActivePageIndex => activePageIndex;

        public RectTransform ActivePage => activePage;

        private void OnEnable()
        {
            if (activePage == null && pageProvider != null)
            {
                ShowPage(0);
            }
        }

        private void Start()
        {
            if (activePage == null)
            {
                ShowPage(0);
            }
        }

        public void NextPage()
        {
            if (activePageIndex + 1 < pageProvider.NumberOfPages.Value)
            {
                ShowPage(activePageIndex + 1);
            }
        }

        public void PreviousPage()
        {
            if (activePageIndex > 0)
            {
                ShowPage(activePageIndex - 1);
            }
        }

        public void Reset()
        {
            if (activePage != null)
            {
                pageProvider.RemovePage(activePageIndex, activePage);
            }

            activePage = null;
            activePageIndex = -1;
            PlacePage(0);
        }

        private void ShowPage(int index)
        {
            var previousPage = activePage;
            var previousPageIndex = activePageIndex;

            PlacePage(index);

            OnActivePageChanged?.Invoke(activePage, activePageIndex, previousPage, previousPageIndex);

            if (previousPage != null)
            {
                pageProvider.RemovePage(previousPageIndex, previousPage);
            }
        }

        private void PlacePage(int index)
        {
            var spacing = pageProvider.GetSpacing();

            activePage = pageProvider.ProvidePage(index);
            activePageIndex = index;

            var parent = content != null ? content : transform as RectTransform;
            activePage.SetParent(parent != null ? parent : transform, false);
            activePage.anchoredPosition = new Vector2(index * spacing, 0f);

            if (parent != null)
            {
                parent.anchoredPosition = new Vector2(-index * spacing, 0f);
            }
        }
    }
}
