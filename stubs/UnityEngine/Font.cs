// Stand-in for UnityEngine.Font: a font asset a Text shows its string in (plain).
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
