/*
 * Talvirio's authorization of the streams: the entitlement service (GetEntitlement) lists the assets
 * the signed-in portal user is subscribed to; with at least one, the entitlement hash is the
 * authorization token. No entitlement, an error or no credentials leave the user unauthorized.
 */
using System;
using TaldeVik.Security;
using UniRx;
using UnityEngine;
using Zenject;

namespace MiriTro.Talvirio
{
    public class TalvirioAuthorization : IAkamaiAuthorizationService, IDisposable
    {
        private const string DebugTag = "[TalvirioAuthorization]";

        private readonly TalvirioDESConfig config;
        private readonly ReactiveProperty<string> token = new ReactiveProperty<string>();
        private readonly ReactiveProperty<bool> isAuthorized = new ReactiveProperty<bool>();
        private IDisposable requestDisposable;

        public TalvirioAuthorization(TalvirioDESConfig config)
        {
            this.config = config;
        }

        [Inject]
        public IAuthenticationService AuthenticationService { get; }

        public IReadOnlyReactiveProperty<string> AuthorizationToken { get { return token; } }
        public IReadOnlyReactiveProperty<bool> IsAuthorized { get { return isAuthorized; } }

        public void Authorize()
        {
            var portalUserId = AuthenticationService.Credentials.Value;
            if (string.IsNullOrEmpty(portalUserId))
            {
                Debug.LogWarning(DebugTag + "Not signed in");
                ClearAuthorization();
                return;
            }

            requestDisposable?.Dispose();
            requestDisposable = GetEntitlement.MakeRequest(config, portalUserId)
                .Subscribe(response =>
                {
                    var body = response.body;
                    if (body != null && body.result == 0 && body.mappedassetid != null && body.mappedassetid.Length > 0)
                    {
                        token.Value = body.entitlementattributes != null ? body.entitlementattributes.hash : null;
                        isAuthorized.Value = true;
                    }
                    else
                    {
                        Debug.LogWarning(DebugTag + "No entitlement: " + (body != null ? body.resultcode : "no answer"));
                        ClearAuthorization();
                    }
                }, ex =>
                {
                    Debug.LogWarning(DebugTag + "Entitlement request failed: " + ex.Message);
                    ClearAuthorization();
                });
        }

        public void ClearAuthorization()
        {
            token.Value = null;
            isAuthorized.Value = false;
        }

        public void Dispose()
        {
            requestDisposable?.Dispose();
            token.Dispose();
            isAuthorized.Dispose();
        }
    }
}
