/*
 * What a scroll list is refreshed with: the pool of its elements, how many data there are, and how the
 * datum at an index is put into an element.
 */
namespace TaldeVik.UI
{
    public interface IScrollListBuilder
    {
        IScrollElementPool Pool { get; }
        int ElementCount { get; }
        void ApplyModel(int index, IScrollElement element);
    }
}
