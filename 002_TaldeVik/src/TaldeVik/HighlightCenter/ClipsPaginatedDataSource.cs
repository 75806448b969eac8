/*
 * Binds the generic paginated data source to clip data, adding nothing of its own.
 */
using TaldeVik.Core;
using UnityEngine;
using Zenject;

namespace TaldeVik.HighlightCenter
{
    public class ClipsPaginatedDataSource : GenericPaginatedDataSource<ClipsCenterData>
    {
    }
}
