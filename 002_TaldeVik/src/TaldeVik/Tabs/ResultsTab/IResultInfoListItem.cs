/*
 * A pooled row of an event's results list (ResultInfoElementItem): shows one ranked entry.
 */
using TaldeVik.UI;

namespace TaldeVik.Tabs.ResultsTab
{
    public interface IResultInfoListItem : IDataScrollElement<ResultsInfoTab>
    {
    }
}
