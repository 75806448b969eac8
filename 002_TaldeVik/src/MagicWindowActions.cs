/// <summary>
/// Bit flags: VRMode is 0 and every other mode has its own bit, so modes combine with bitwise OR;
/// for example, SingleClick | Toggle is 1 | 8 = 9.
/// </summary>
public enum MagicWindowActions {
    
    VRMode = 0,
    // Hover Mode dismisses immediately if there is no hover or if hover is removed
    SingleClick = 1 << 0,
    // Hover Mode where the elements are dismisses only after click
    AlwaysHover = 1 << 1,
    // Trigger a menu to go away after a timeout
    Gaze = 1 << 2,

    // A Menu that can be toggled on and off
    Toggle = 1 << 3,

    // Hold to Show
    Hold = 1 << 4,

    // Every mode at once: HoverDetector lets an All action through whatever its mask
    All = ~0
}
