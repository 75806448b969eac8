/*
 * Authorization service that sets a fixed token and marks itself authorized as soon as Authorize
 * is called, without any request and without reading the injected authentication service, which it
 * only exposes. ClearAuthorization resets the token to null and the flag to false.
 */
using UniRx;
using Zenject;

public class StubAuthorizationService : TaldeVik.Security.IAuthorizationService, TaldeVik.Security.IAkamaiAuthorizationService
{
    [Inject] private TaldeVik.Security.IAuthenticationService authenticationService;

    public TaldeVik.Security.IAuthenticationService AuthenticationService
    {
        get { return authenticationService; }
    }

    public IReadOnlyReactiveProperty<string> AuthorizationToken
    {
        get { return token; }
    }

    public IReadOnlyReactiveProperty<bool> IsAuthorized
    {
        get { return isAuthorized; }
    }

    private readonly ReactiveProperty<string> token = new ReactiveProperty<string>();
    private readonly ReactiveProperty<bool> isAuthorized = new ReactiveProperty<bool>();

    public void Authorize()
    {
        token.Value = "StubAuthorization";
        isAuthorized.Value = true;
    }

    public void ClearAuthorization()
    {
        token.Value = null;
        isAuthorized.Value = false;
    }
}
