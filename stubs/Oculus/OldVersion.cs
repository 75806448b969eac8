// Stand-in for the OVRPlugin member the older sign-in reads: no headset, so nobody wears one.
public static partial class OVRPlugin
{
    public static bool userPresent { get { return false; } }
}
