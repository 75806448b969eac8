/*
 * A pooled row of the programme's date list (ProgramTabDateItem): shows one day and picks its events.
 */
using TaldeVik.UI;

namespace TaldeVik.Tabs.ProgramTab
{
    public interface IElementItem : IDataScrollElement<ProgramTabDateData>
    {
    }
}
