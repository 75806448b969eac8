/*
 * Authenticates and then authorizes without user input. Each false from IsAuthenticated triggers
 * Authenticate; each true triggers Authorize. The subscription lives in disposables until Dispose.
 */
using UniRx;

namespace TaldeVik.Security {
    public class AutomaticAuthViewController : IAuthViewController {
        private CompositeDisposable disposables = new CompositeDisposable ();
        public void StartAuth (IAuthorizationService authorizationService) {
            authorizationService.AuthenticationService.IsAuthenticated
                .Do((isAuthenticated) => {
                    if (!isAuthenticated) {
                        authorizationService.AuthenticationService.Authenticate ();
                    }
                })
                .Where(isAuthenticated => isAuthenticated)
                .Subscribe((isAuthenticated) => {
                    authorizationService.Authorize();
                })
                .AddTo(disposables);

        }

        public void Dispose () {
            disposables.Dispose ();
        }
    }
} // TaldeVik.Security
