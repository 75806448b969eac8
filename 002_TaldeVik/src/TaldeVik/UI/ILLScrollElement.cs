/*
 * An element of an LLDataDrivenScroll: Init shows the datum at the element's place in the list.
 */
namespace TaldeVik.UI
{
    public interface ILLScrollElement<T>
    {
        void Init(T data);
    }
}
