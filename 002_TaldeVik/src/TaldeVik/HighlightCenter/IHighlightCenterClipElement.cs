/*
 * A pooled row of the highlight center's clip list (HighlightCenterClipItem): shows one clip.
 */
using TaldeVik.UI;

namespace TaldeVik.HighlightCenter
{
    public interface IHighlightCenterClipElement : IDataScrollElement<Clip>
    {
    }
}
