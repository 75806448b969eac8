/*
 * The sign-in flow of the content panel (CDI), bound by FoxAuthInstaller: AuthViewController's
 * prompt, which stands in the content panel. While the provider's page is up the panel is closed,
 * and ViewManager opens it again if the page is closed before the user signed in, so the prompt
 * there lets the user start over.
 */
namespace TaldeVik.Security
{
	public class CDIAuthViewController : AuthViewController
	{
	}
}
