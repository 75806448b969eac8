/*
 * The pool a scroll list takes its elements from and gives them back to.
 */
namespace TaldeVik.UI
{
    public interface IScrollElementPool
    {
        IScrollElement Spawn();
        void Despawn(IScrollElement element);
    }
}
