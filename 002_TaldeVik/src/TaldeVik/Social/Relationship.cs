/*
 * How another user relates to the local user: no tie, a friend request pending, or a friend.
 */
namespace TaldeVik.Social
{
    public enum Relationship
    {
        Stranger,
        Pending,
        Friend
    }
}
