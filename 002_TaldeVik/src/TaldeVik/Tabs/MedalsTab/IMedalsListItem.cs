/*
 * A pooled row of the medals table (MedalsTabListElement): shows one country's medal counts.
 */
using TaldeVik.UI;

namespace TaldeVik.Tabs.MedalsTab
{
    public interface IMedalsListItem : IDataScrollElement<MedalsData>
    {
    }
}
