/*
 * Leads the user through sign-in for a protected stream (StartAuth with that stream's
 * authorization service); AutomaticAuthViewController, AuthViewController and CDIAuthViewController implement it.
 */
using System;

namespace TaldeVik.Security
{
	public interface IAuthViewController : IDisposable
	{
		void StartAuth(IAuthorizationService authorizationService);
	}
}
