/*
 * Paginated source of ResultsInfoJson pages with no members of its own.
 */
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    public class ResultDataSource : GenericPaginatedDataSource<ResultsInfoJson>
    {
    }
}
