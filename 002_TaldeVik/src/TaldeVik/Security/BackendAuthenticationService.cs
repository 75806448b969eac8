/*
 * Registers this device with the backend to get an auth token, exposes it through reactive
 * properties and caches it encrypted in PlayerPrefs. The constructor restores a cached token, so a
 * restart counts as authenticated without a request. Authenticate posts the device and client ids
 * and keeps the token only when the reply says "Authorized". ClearAuthentication posts to the
 * deregister endpoint and wipes the token only when the reply says "OK". Credentials and
 * IsAuthenticated change together on each path.
 */
using UnityEngine;
using UniRx;
using System;
using TaldeVik.Configuration;
using AesEncryption;

namespace TaldeVik.Security
{
    public class BackendAuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// Read once per instance from the build configuration; the client id is lowercased before
        /// it is sent in either form.
        /// </summary>
        private readonly string ClientId = ConfigurationManager.BuildConfiguration.ClientId.ToLower();
        private readonly string ServerUrl = ConfigurationManager.BuildConfiguration.ServerUrl;
        private readonly string IdentityProvider = ConfigurationManager.BuildConfiguration.IdentityProvider;

        private const string RegisterDeviceUri = "/registerdevice/";
        private const string DeregisterDeviceUri = "/deregisterdevice/";

        /// <summary>
        /// Load, save and clear all share this key, so changing it leaves tokens already stored on
        /// devices unread.
        /// </summary>
        private const string AuthTokenPlayerPrefsKey = "AppAuthToken";

        private readonly string deviceId;

        private readonly string registerDeviceUrl;
        private readonly string deregisterDeviceUrl;

        /// <summary>
        /// Field initializers, including credentials and isAuthenticated declared further down, run
        /// before this body, so they exist when the cached token is assigned.
        /// </summary>
        public BackendAuthenticationService(string deviceId)
        {
            this.deviceId = deviceId;

            // Both URLs are built once from ServerUrl, the path constant and IdentityProvider,
            // then reused for every request.
            registerDeviceUrl = string.Format("{0}{1}/{2}/", ServerUrl, RegisterDeviceUri, IdentityProvider);
            deregisterDeviceUrl = string.Format("{0}{1}/{2}/", ServerUrl, DeregisterDeviceUri, IdentityProvider);

            // A cached token marks the service authenticated without checking it with the server.
            if (TryLoadCachedTokenFromPlayerPrefs(out var cachedCredentials))
            {
                credentials.Value = cachedCredentials;
                isAuthenticated.Value = true;
            }

            // An empty sequence, so subscribers only ever see completion and never a failure.
            OnAuthenticationFailed = Observable.Empty<AuthenticationFailed>();
        }

        private ReactiveProperty<string> credentials = new ReactiveProperty<string>();
        public IReadOnlyReactiveProperty<string> Credentials
        {
            get { return credentials; }
        }


        private ReactiveProperty<bool> isAuthenticated = new ReactiveProperty<bool>();
        public IReadOnlyReactiveProperty<bool> IsAuthenticated
        {
            get { return isAuthenticated; }
        }


        public IObservable<AuthenticationFailed> OnAuthenticationFailed { get; }

        /// <summary>
        /// Each call starts a new POST. A reply without "Authorized" emits nothing, so the state
        /// stays as it was. Credentials is set before the flag, so IsAuthenticated observers can
        /// read the new token.
        /// </summary>
        public void Authenticate()
        {
            RegisterDevice().Where(creds => creds != null)
                .Subscribe(creds =>
                {
                    credentials.Value = creds;
                    isAuthenticated.Value = true;
                    SaveAuthTokenToPlayerPrefs(creds);
                });
        }

        /// <summary>
        /// Local state is cleared only after the server answers "OK"; any other reply leaves the
        /// cached token in place and IsAuthenticated true.
        /// </summary>
        public void ClearAuthentication()
        {
            DeregisterDevice().Subscribe(_ =>
            {
                ClearAuthTokenFromPlayerPrefs();
                credentials.Value = null;
                isAuthenticated.Value = false;
            });
        }

        private IObservable<string> RegisterDevice()
        {
            WWWForm form = new WWWForm();
            form.AddField("device_id", deviceId);
            form.AddField("client_id", ClientId);

            return ObservableWWW.Post(registerDeviceUrl, form)
                                .Select((string json, int selector) => JsonUtility.FromJson<AuthResponse>(json))
                                .Where((AuthResponse authResponse) => authResponse.message == "Authorized")
                                .Select((AuthResponse authResponse) => authResponse.auth_token);
        }

        private IObservable<Unit> DeregisterDevice()
        {
            WWWForm form = new WWWForm();
            form.AddField("device_id", deviceId);
            form.AddField("client_id", ClientId);

            return ObservableWWW.Post(deregisterDeviceUrl, form)
                                .Select((string json, int selector) => JsonUtility.FromJson<AuthResponse>(json))
                                .Where((AuthResponse authReponse) => authReponse.message == "OK")
                                .Select((AuthResponse _) => new Unit());
        }

        private class AuthResponse
        {
            public string auth_token;
            public string message;
        }

        private bool TryLoadCachedTokenFromPlayerPrefs(out string credentials)
        {
            // The out value stays null whenever the method returns false.
            credentials = null;

            var credentialsString = PlayerPrefs.GetString(AuthTokenPlayerPrefsKey, null);
            if (!string.IsNullOrEmpty(credentialsString))
            {
                // Decrypted with the same key that SaveAuthTokenToPlayerPrefs uses to encrypt.
                credentials = AesHandler.Decrypt(credentialsString, AesHandler.encryptionKey);
                return true;
            }

            return false;
        }

        private void SaveAuthTokenToPlayerPrefs(string authToken)
        {
            // This guard means a null or empty token never overwrites a stored one.
            if(!string.IsNullOrEmpty(authToken))
            {
                var encryptedauthToken = AesHandler.Encrypt(authToken, AesHandler.encryptionKey);
                PlayerPrefs.SetString(AuthTokenPlayerPrefsKey, encryptedauthToken);
            }
            else
            {
                Debug.LogError("Not saving null or empty auth token to player preferences");
            }
        }

        private void ClearAuthTokenFromPlayerPrefs()
        {
            PlayerPrefs.DeleteKey(AuthTokenPlayerPrefsKey);
        }
    }
}
