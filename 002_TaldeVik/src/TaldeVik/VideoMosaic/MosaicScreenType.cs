/*
 * The kind of a mosaic screen (MosaicScreen.screenType); MosaicUI picks the screen UI prefab of
 * the same kind for each screen. No code names a member; the assets set the value.
 */
namespace TaldeVik.VideoMosaic
{
    public enum MosaicScreenType
    {
        Default
    }
}
