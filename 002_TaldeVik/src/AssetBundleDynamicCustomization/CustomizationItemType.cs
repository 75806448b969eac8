/*
 * The kind of a CustomizationItem, which picks the shader its material is given on Start.
 */
namespace AssetBundleDynamicCustomization
{
    public enum CustomizationItemType
    {
        Model,
        Overlay,
        Uber
    }
}
