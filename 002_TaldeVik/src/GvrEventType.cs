/// <summary>Types of Gvr Events.</summary>
public enum GvrEventType
{
  /// <summary>Invalid event.</summary>
  Invalid = -1,
  /// <summary>A recenter event.</summary>
  Recenter = 1,
  /// <summary>An exit event for safety region.</summary>
  SafetyRegionExit = 2,
  /// <summary>An enter event for safety region.</summary>
  SafetyRegionEnter = 3,
};
