/*
 * A pooled row of the highlight center's category (filter) list (HighlightCenterCatagoryItem): shows one category.
 */
using TaldeVik.UI;

namespace TaldeVik.HighlightCenter
{
    public interface IHighlightCenterFilterListElement : IDataScrollElement<Category>
    {
    }
}
