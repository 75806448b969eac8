/*
 * A view that is given data to show, e.g. MomentsTabView receiving the moments and whether to
 * notify about them.
 */
namespace TaldeVik.Customization
{
    public interface IReceiver<T1, T2>
    {
        void Receive(T1 item1, T2 item2);
    }
}
