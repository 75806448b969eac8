namespace TaldeVik.Tabs.Angles
{
    /// <summary>
    /// The kind of pin an angle has on the angles tab's map (a pin without a type is a regular one).
    /// </summary>
    public enum AnglePOVPinType
    {
        REGULAR,
        AUTO,
        ONLINE
    }
}
