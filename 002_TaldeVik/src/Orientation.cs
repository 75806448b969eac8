/// <summary>
/// Layout direction; Vertical is zero, so it is the default value.
/// </summary>
public enum Orientation {
    /// Vertical orientation.
    Vertical,

    /// Horizontal orientation.
    Horizontal,
}
