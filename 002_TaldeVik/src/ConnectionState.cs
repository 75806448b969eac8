/// <summary>
/// Connection lifecycle states with fixed values from zero to four.
/// </summary>
public enum ConnectionState
{
  Disconnected = 0,
  Connecting = 1,
  Connected = 2,
  Disconnecting = 3,
  InitializingApplication = 4
} ;
