/*
 * Binds the generic paginated data controller to clip data, adding nothing of its own.
 */
using TaldeVik.Core;

namespace TaldeVik.HighlightCenter
{
    public class ClipsPaginatedDataController : GenericPaginatedDataController<ClipsCenterData>
    {
    }
}
