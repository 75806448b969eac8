/*
 * The headset a build targets (BuildConfiguration.Hmd). GearVR and OVR name the same Oculus
 * headset: the installer binds it as GearVR, the headset and PlatformManager report it as OVR.
 */
namespace TaldeVik.Services.VrInput
{
	public enum HeadsetType
	{
		Cardboard,
		Daydream,
		OVR,
		GearVR = OVR,
		MagicWindow
	}
}
