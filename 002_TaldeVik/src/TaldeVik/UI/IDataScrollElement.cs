/*
 * A pooled scroll row that shows one datum of type T (DataScrollListBuilder hands it over through Receive).
 */
using TaldeVik.Customization;

namespace TaldeVik.UI
{
    public interface IDataScrollElement<T> : IScrollElement, IPoolable, IReceiver<T>
    {
    }
}
