/*
 * Frame-half choices for VR video, plus mono and per-eye stereo layouts.
 */
namespace monoflow
{
	public enum VRVideoMode
	{
		LEFT,
		RIGHT,
		TOP,
		BOTTOM
	}
	
	public enum FacebookVideoMode
	{
		MONO,
		STEREO_LEFT,
		STEREO_RIGHT
	}
}
