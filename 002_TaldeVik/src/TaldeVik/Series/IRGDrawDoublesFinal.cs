/*
 * A pooled row of the tennis draw list: the final's cell of a doubles draw (RGDrawDoublesFinal), given the match URLs it fetches.
 */
using SolveTor.WelnoNexTennisDataAPI;
using TaldeVik.UI;

namespace Taldevik.Series
{
    public interface IRGDrawDoublesFinal : IDataScrollElement<RGDrawMatchUrl>
    {
    }
}
