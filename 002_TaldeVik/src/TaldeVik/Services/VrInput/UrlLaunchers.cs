/*
 * Opens links outside the app; the InputInstaller binds the default one for Cardboard and
 * Daydream and the Oculus one for Gear VR.
 */
using System;

namespace Services.VrInput
{
	public interface IUrlLauncher
	{
	}

	public class DefaulUrlLauncher : IUrlLauncher, IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class OculusUrlLauncher : IUrlLauncher, IDisposable
	{
		public void Dispose()
		{
		}
	}
}
