// Stand-in for PUN classic's global extension methods: the float comparison the app calls.
public static class PhotonExtensions
{
    /// <summary>True when the two values differ by less than floatDiff.</summary>
    public static bool AlmostEquals(this float target, float second, float floatDiff)
    {
        return System.Math.Abs(target - second) < floatDiff;
    }
}
