/*
 * The game data of each content, found by GameDataIdSpec; implemented by GameDataRepository.
 */
namespace TaldeVik.Data.Repositories
{
	public interface IGameDataRepository : IRepository<BaseGameData>
	{
	}
}
