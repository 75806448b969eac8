/*
 * The videos (points of view) of the contents, looked up by specification (VideoContentRepository).
 */
namespace TaldeVik.Data.Repositories
{
	public interface IVideoContentRepository : IRepository<ContentVideo>
	{
		void Clear();
	}
}
