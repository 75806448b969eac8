/*
 * Base of the items the moments list views show (ActionMoment, ActionMomentList). An EventArgs,
 * because ActionMomentList is also the argument of Events.FILTER_SET.
 */
using System;

namespace ListView
{
    public class ListViewItemData : EventArgs
    {
    }
}
