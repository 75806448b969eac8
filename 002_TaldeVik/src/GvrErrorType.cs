/// <summary>
/// Controller error codes; the event API codes start from a separate base of 1000000.
/// </summary>
public enum GvrErrorType
{
  None = 0,
  ControllerCreateFailed = 2,  // Controller creation failed.
  NoFrameAavilable = 3,  // No frame available

  // Gvr Event API Error codes
  NoEventAvailable = 1000000, // Gvr Event API's ErrorType base value for no event available
  NoPropertyAvailable = 1000001
}
