/*
 * What the current web view is open for (WebViewProvider.CurrentActivity).
 */
public enum WebViewActivity
{
  None,
  FacebookLogin,
  CableAuthentication
}
