/*
 * An image that shows a picture loaded from a URL (URLImage and the other URLImageBase kinds).
 */
namespace TaldeVik.Core
{
    public interface IURLImage
    {
        void SetImage(string url);
        void SetToDefaultImage();
    }
}
