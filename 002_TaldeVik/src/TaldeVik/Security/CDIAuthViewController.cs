/*
 * The sign-in flow started from the content panel, bound by FoxAuthInstaller. No sign-in page of
 * its own is known, so it runs the automatic flow: authenticate when needed, then authorize.
 */
namespace TaldeVik.Security
{
	public class CDIAuthViewController : AutomaticAuthViewController
	{
	}
}
