/*
 * A view that is given data to show, e.g. MomentsTabView receiving the moments and whether to
 * notify about them; a scroll row or an entity receiving one value (IReceiver<T>); and EntityInfo,
 * which receives a value of any type and hands it to the receivers beside it (IReceiver).
 */
namespace TaldeVik.Customization
{
    public interface IReceiver
    {
        void Receive<T>(T item);
    }

    public interface IReceiver<T>
    {
        void Receive(T item);
    }

    public interface IReceiver<T1, T2>
    {
        void Receive(T1 item1, T2 item2);
    }
}
