/*
 * A pooled row of the programme's event list (ProgramTabEventItem): shows one event and its start time.
 */
using TaldeVik.UI;

namespace TaldeVik.Tabs.ProgramTab
{
    public interface IElementEventItem : IDataScrollElement<ProgramTabEventData>
    {
    }
}
