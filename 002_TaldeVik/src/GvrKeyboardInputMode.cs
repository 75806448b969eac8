/// <summary> GVR keyboard shows up in the following modes </summary>
public enum GvrKeyboardInputMode
{
  /// Default / Alphanumeric mode
  DEFAULT = 0,

  /// Numeric mode
  NUMERIC = 1,
}
