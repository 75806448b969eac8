/*
 * A paginated data source whose pages are program tab event lists.
 */
using TaldeVik.Core;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabEventJsonDataSource : GenericPaginatedDataSource<ProgramTabEventList>
    {
    }
}
