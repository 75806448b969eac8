/*
 * A non-generic list type, closed over an empty abstract base for data-source items.
 */
using UnityEngine;

public class VirtualizedScrollableList : VirtualizedScrollableList<VirtualizedScrollableList.DataSourceItemBase>
{
    [System.Serializable]
    public abstract class DataSourceItemBase
    {

    }
}
