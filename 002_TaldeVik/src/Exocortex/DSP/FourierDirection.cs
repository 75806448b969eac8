/*
 * Forward is 1 and Backward is -1, so zero names neither direction.
 */
namespace Exocortex.DSP
{
	public enum FourierDirection
	{
		// Values for direction parameter
		Forward = 1,
		Backward = -1
	}
}
