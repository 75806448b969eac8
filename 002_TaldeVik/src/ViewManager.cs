/*
 * Keeps the CDI view, the customization view, the table graphics and the web views consistent
 * through reactive subscriptions made in OnEnable and ended on disable, so re-enabling subscribes
 * afresh. CDI and customization are mutually exclusive: activating either one deactivates the
 * other. A "360" projection hides the four graphics roots, and any other non-empty projection
 * shows them. Web view activity, combined with authentication state, opens or closes the CDI.
 */
using TaldeVik.Multiplayer.Customization;
using TaldeVik.Screen;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Zenject;

public class ViewManager : MonoBehaviour
{
    [Inject]
    private CDIViewState cdiViewState;

    [Inject]
    private CustomizationState customizationState;

    [Inject]
    private ScreenProvider screenProvider;

    [SerializeField]
    private GameObject cdiGraphicsRoot;

    [SerializeField]
    private GameObject customizationGraphicsRoot;

    [SerializeField]
    private GameObject tableMenuGraphicsRoot;

    [SerializeField]
    private GameObject tableGraphicsRoot;

    [Inject]
    private WebViewProvider webViewProvider;

    [Inject]
    private IFoxAuthorizationService authorizationService;
    
    private void OnEnable()
    {
        cdiViewState.IsActive
            .Where(isActive => isActive)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // Activating the CDI also closes any open web view.
                customizationState.SetActive(false);
                webViewProvider.CloseCurrentWebView();
            });

        customizationState.IsActive
            .Where(isActive => isActive)
            .TakeUntilDisable(this)
            .Subscribe(_ => cdiViewState.SetIsActive(false));

        // Empty or null projections are ignored, leaving the graphics roots as they were.
        screenProvider.CurrentProjection
            .Where(projection => !string.IsNullOrEmpty(projection))
            .TakeUntilDisable(this)
            .Subscribe(projection =>
            {
                if (projection == "360")
                {
                    cdiGraphicsRoot.SetActive(false);
                    customizationGraphicsRoot.SetActive(false);
                    tableMenuGraphicsRoot.SetActive(false);
                    tableGraphicsRoot.SetActive(false);
                }
                else
                {
                    cdiGraphicsRoot.SetActive(true);
                    customizationGraphicsRoot.SetActive(true);
                    tableMenuGraphicsRoot.SetActive(true);
                    tableGraphicsRoot.SetActive(true);
                }
            });

        /* The following automatically opens and closes the CDI:
        1) No WebView is active, the user is not authenticated
           and the current activity is cable authentication: open the CDI
        2) Otherwise, if a WebView is active: close the CDI and the customization
        */
        webViewProvider
            .CurrentWebView
            .Where(webview => webview != null)
            .Select(webview => webview.IsActive)
            .Switch()
            .CombineLatest(authorizationService.AuthenticationService.IsAuthenticated, (webViewActive, userIsAuthenticated) => new { webViewActive, userIsAuthenticated })
            .TakeUntilDisable(this)
            .Subscribe(x =>
            {
                // When the web view is inactive and the user is authenticated, neither branch runs
                // and both views keep their state.
                if (!x.webViewActive
                    && !x.userIsAuthenticated
                    && webViewProvider.CurrentActivity == WebViewActivity.CableAuthentication)
                {
                    cdiViewState.SetIsActive(true);
                }
                else if(x.webViewActive)
                {
                    cdiViewState.SetIsActive(false);
                    customizationState.SetActive(false);
                }
            });
    }

}
