/*
 * The pointer of the bound headset (head gaze or controller ray), bound by the InputInstaller.
 */
namespace TaldeVik.Services.VrInput
{
	public interface IVrDevicePointer
	{
	}
}
