/*
 * A per-user property kept on this device only (selfies, display names, local mutes): the app
 * sets the other users' values itself.
 */
public class LocalPropertyController<T> : UserPropertyController<T>
{
    public LocalPropertyController() : base(default(T))
    {
    }

    public void SetOtherValue(string userId, T value)
    {
        StoreOtherValue(userId, value);
    }

    public void RemoveOtherValue(string userId)
    {
        DropOtherValue(userId);
    }
}
