/*
 * The kind of multiplayer room the user is in (State.RoomType); None when in no room. Rooms carry
 * it by name in their "RT" property.
 */
public enum RoomType
{
    None,
    Offline,
    Public,
    Private,
    variable_audience
}
