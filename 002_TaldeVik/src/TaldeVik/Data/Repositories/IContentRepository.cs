/*
 * The contents (games, replays, TV programming) the app knows of; implemented by ContentRepository.
 */
namespace TaldeVik.Data.Repositories
{
	public interface IContentRepository : IRepository<Content>
	{
	}
}
