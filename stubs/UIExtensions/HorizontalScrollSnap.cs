// Stand-in for Unity UI Extensions' HorizontalScrollSnap (a paged horizontal scroll view): it keeps
// its pages (the children added), the current page, and raises OnSelectionPageChangedEvent when
// the page changes; no layout or animation is done.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        public SelectionPageChangedEvent OnSelectionPageChangedEvent
        {
            get { return m_OnSelectionPageChangedEvent; }
        }

        public int CurrentPage { get; private set; }

        public int ChildCount
        {
            get { return transform.childCount; }
        }

        public void AddChild(GameObject child)
        {
            child.transform.SetParent(transform, false);
        }

        public void NextScreen()
        {
            if (CurrentPage < ChildCount - 1) GoToScreen(CurrentPage + 1);
        }

        public void PreviousScreen()
        {
            if (CurrentPage > 0) GoToScreen(CurrentPage - 1);
        }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || (ChildCount > 0 && screenIndex >= ChildCount)) return;
            var changed = screenIndex != CurrentPage;
            CurrentPage = screenIndex;
            if (changed) m_OnSelectionPageChangedEvent.Invoke(screenIndex);
        }
    }
}
