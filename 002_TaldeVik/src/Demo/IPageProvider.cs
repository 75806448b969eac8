/*
 * Gives a PagedScrollRectLL its pages: ProvidePage makes the page at an index, RemovePage takes a
 * page back, GetSpacing is the distance between pages; CurrentPageIndex and NumberOfPages say where
 * the paging is (CollectionPageProvider). Enable and Disable start and stop the provider.
 */
using UniRx;
using UnityEngine;

namespace Demo
{
    public interface IPageProvider
    {
        ReactiveProperty<int> CurrentPageIndex { get; }
        ReactiveProperty<int> NumberOfPages { get; }

        void Enable();
        void Disable();

        float GetSpacing();
        RectTransform ProvidePage(int index);
        void RemovePage(int index, RectTransform page);
    }
}
