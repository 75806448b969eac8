/// <summary>
/// Controller connection states, with Error as the only negative value.
/// </summary>
public enum GvrConnectionState
{
  Error = -1,
  Disconnected = 0,
  Scanning = 1,
  Connecting = 2,
  Connected = 3,
}
