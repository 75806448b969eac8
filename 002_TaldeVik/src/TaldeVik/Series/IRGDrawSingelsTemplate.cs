/*
 * A pooled row of the tennis draw list: the two-match cell of a singles draw round (RGDrawSinglesTemplate), given the match URLs it fetches.
 */
using SolveTor.WelnoNexTennisDataAPI;
using TaldeVik.UI;

namespace Taldevik.Series
{
    public interface IRGDrawSingelsTemplate : IDataScrollElement<RGDrawMatchUrl>
    {
    }
}
