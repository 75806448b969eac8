/*
 * The platform the app runs as, set by PlatformManager into ApplicationState.Platform; UI shows
 * or hides itself per platform (ShowOnPlatforms).
 */
namespace TaldeVik
{
	public enum Platform
	{
		GearVR,
		MagicWindow,
		Cardboard,
		Daydream
	}
}
