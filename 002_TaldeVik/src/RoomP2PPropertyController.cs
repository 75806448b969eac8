/*
 * A per-user property shared with the other users of the current multiplayer room under a key
 * (voice status, avatar customization, names). Until a room delivers values, only this user's
 * value is known; it starts at the given default. The first argument (true for the avatar data,
 * false for social data and voice) is not used here.
 */
public class RoomP2PPropertyController<T> : UserPropertyController<T>
{
    public RoomP2PPropertyController(bool option, string key, T defaultValue) : base(defaultValue)
    {
        Key = key;
    }

    public string Key { get; private set; }
}
