/*
 * Declares an empty adapter type that has only a parameterless constructor and no behavior.
 */
namespace Data.Repositories
{
	public class ReplayVideoAdapter
	{
		public ReplayVideoAdapter()
		{
		
		}
	}
}
