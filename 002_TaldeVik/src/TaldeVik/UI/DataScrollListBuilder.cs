/*
 * Base for scroll list builders backed by a data list. The element count is the list's count, and
 * ApplyModel hands the item at index i to the receiver component on element obj.
 */
using TaldeVik.Customization;
using System.Collections.Generic;

namespace TaldeVik.UI
{
  public abstract class DataScrollListBuilder<T> : IScrollListBuilder
  {
    IList<T> data;

    public IScrollElementPool Pool { get; }

    public DataScrollListBuilder(IScrollElementPool pool, IList<T> viewData)
    {
      data = viewData;
      Pool = pool;
    }

    public void ApplyModel(int i, IScrollElement obj)
    {
      // The element's GameObject must carry an IReceiver<T> component for this data type.
      var receiver = obj.RectTransform.GetComponent<IReceiver<T>>();
      receiver.Receive(data[i]);
    }
    public int ElementCount => data.Count;
  }
}
