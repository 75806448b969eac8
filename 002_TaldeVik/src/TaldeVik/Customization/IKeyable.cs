/*
 * Items identified by a single string Key.
 */
namespace TaldeVik.Customization
{
    public interface IKeyable
    {
        string Key { get; }
    }
}
