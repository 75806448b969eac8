/*
 * Items tagged with category names, which can be listed whole or tested one at a time.
 */
namespace TaldeVik.Customization
{
    public interface ICategorizable
    {
        string[] Categories { get; }
        bool IsCategorizedAs(string category);
    }
}
