// Stand-in for Crazy Minnow's SALSA RandomEyes plug-in: the look status it sends to its
// GameObject's scripts (RandomEyes_OnLookStatusChanged) and its look positions. No eyes move.
namespace CrazyMinnow.SALSA
{
    public class RandomEyesLook
    {
        public enum Position
        {
            Forward,
            Up,
            Up_Right,
            Right,
            Down_Right,
            Down,
            Down_Left,
            Left,
            Up_Left,
            Blink
        }
    }

    public class RandomEyesLookStatus
    {
        public RandomEyesLook.Position lookPosition;
    }
}
