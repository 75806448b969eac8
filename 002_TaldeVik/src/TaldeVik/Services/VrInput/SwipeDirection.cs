/*
 * The direction of a swipe on the headset's touchpad, carried by VrEventData.SwipeDirection.
 */
namespace TaldeVik.Services.VrInput
{
	public enum SwipeDirection
	{
		None,
		Left,
		Right,
		Up,
		Down
	}
}
