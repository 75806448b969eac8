/// <summary>
/// Authentication mode choices; values follow declaration order, starting at zero.
/// </summary>
public enum AuthModeOption
{
  Auth,
  AuthOnce,
  AuthOnceWss
} ;
