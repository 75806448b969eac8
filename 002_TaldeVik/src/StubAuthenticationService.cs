/*
 * Authentication service that succeeds at once with a fixed credential string and never reports
 * failure; ClearAuthentication returns it to unauthenticated with null credentials.
 */
using System;
using UniRx;

public class StubAuthenticationService : TaldeVik.Security.IAuthenticationService
{
    private readonly ReactiveProperty<string> credentials = new ReactiveProperty<string>();
    private readonly ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>();

    public StubAuthenticationService()
    {
        // Empty completes immediately, so failure subscribers receive no events.
        OnAuthenticationFailed = Observable.Empty<TaldeVik.Security.AuthenticationFailed>();
    }

    public IReadOnlyReactiveProperty<string> Credentials
    {
        get { return credentials; }
    }

    public IReadOnlyReactiveProperty<bool> IsAuthenticated
    {
        get { return isAuthenticated; }
    }

    public IObservable<TaldeVik.Security.AuthenticationFailed> OnAuthenticationFailed { get; }

    public void Authenticate()
    {
        credentials.Value = "StubCredentials";
        isAuthenticated.Value = true;
    }

    public void ClearAuthentication()
    {
        credentials.Value = null;
        isAuthenticated.Value = false;
    }
}
