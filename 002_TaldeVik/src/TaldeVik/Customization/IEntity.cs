/*
 * An object the EntityManager indexes by its Key and its categories.
 */
namespace TaldeVik.Customization
{
    public interface IEntity : IKeyable, ICategorizable
    {
    }
}
