/*
 * Paginated source of ResultsTabJson pages with no members of its own.
 */
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    public class CategoryDataSource : GenericPaginatedDataSource<Results.ResultsTabJson>
    {
    }
}
