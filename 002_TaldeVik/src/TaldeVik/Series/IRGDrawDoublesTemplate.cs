/*
 * A pooled row of the tennis draw list: the two-match cell of a doubles draw round (RGDrawDoublesTemplate), given the match URLs it fetches.
 */
using SolveTor.WelnoNexTennisDataAPI;
using TaldeVik.UI;

namespace Taldevik.Series
{
    public interface IRGDrawDoublesTemplate : IDataScrollElement<RGDrawMatchUrl>
    {
    }
}
