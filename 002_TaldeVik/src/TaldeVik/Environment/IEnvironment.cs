/*
 * One viewing environment (a POV of the current content); MomentsTab keeps a list of them.
 * No members are called.
 */
namespace TaldeVik.Environment
{
	public interface IEnvironment
	{
	}
}
