/*
 * A scroll element that a ScrollElementPool takes back: Clear empties what it shows when it is despawned.
 */
namespace TaldeVik.UI
{
    public interface IPoolable
    {
        void Clear();
    }
}
