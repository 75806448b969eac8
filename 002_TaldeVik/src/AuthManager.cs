/*
 * Keeps this device's sign-in state in PlayerPrefs and talks to a registration server through form
 * POSTs. On first run, InitAuth deregisters the device and marks auth as initialised. WebRequest
 * asks the server whether the device is registered; on an "Authorized" reply it stores an
 * AES-encrypted token and sets the authorized flag. SignInPopup and Update open an external
 * browser on the login page, and when the app resumes OnApplicationPause checks again, so a login
 * finished in the browser is picked up. RefreshVersion resets all stored keys when the saved auth
 * version is below the server minimum, and BypassAuth makes most checks succeed at once.
 */
using System.Collections;
using SimpleJSON;
using AesEncryption;
using UnityEngine;
using UnityEngine.Networking;
using System;

/// <summary>
/// This class is to manage the Authentication and de-authentication related information and functionalities like PlayerPrefs and Web POST request
/// </summary>
public class AuthManager : MonoBehaviour
{
    // Constants
    private const string AuthorizationKey = "IsAuthorized";
    private const string AuthInitKey = "AuthInitialised";
    public const string SignInMessage = "Please sign in with your TV provider credentials.";
    public const string TokenNotFound = "Token Not Found";
    public const string NotAuthorizedToGetToken = "Not Authorized";
    public const string NeedToResignTitle = "";
    public const string NeedToSignInAgain = "Your session has expired.\nPlease sign in again.";
    /// <summary>
    /// Stores a UrlOpened value. It is set when the login page is opened and cleared after the next
    /// successful check, so the congratulations message appears only once per login.
    /// </summary>
    private const string UrlOpenedKey = "UrlOpened";
    private const string AppVersionKey = "AppVersion";
    private const string AppAuthToken = "AppAuthToken";
    /// <summary>
    /// Records the minimum auth version that was in force when the device last signed in through
    /// the browser. RefreshVersion compares it with the server's current minimum.
    /// </summary>
    private const string AuthVersionKey = "AuthVersionKey";
    /// <summary>
    /// The server minimum most recently seen by RefreshVersion. WebRequest copies it into
    /// AuthVersionKey after a browser login.
    /// </summary>
    private const string MinAuthVersionKey = "MinAuthVersionKey";

    // Public Members
    public static AuthManager Instance
    {
        get { return _instance; }
    }

    public delegate void AuthorizationCompleted(bool authStatus);
    /// <summary>
    /// Raised at the end of WebRequest with the outcome, but only on Cardboard platforms.
    /// </summary>
    public static event AuthorizationCompleted OnAuthComplete;
    public delegate void AuthorizationInitialised(bool initStatus);
    /// <summary>
    /// Raised after every InitAuth attempt, including failed ones, with true only if the server
    /// answered "OK".
    /// </summary>
    public static event AuthorizationInitialised OnAuthInit;
    /// <summary>
    /// Set in Start from the client id and platform. The login URL passes it as redirect_uri so the
    /// browser can hand control back to the app.
    /// </summary>
    public string redirect_uri;

    // Private Members
    private string registrationURL;
    [SerializeField]
    private string identityProvider;
    private string clientId;
    [SerializeField]
    private string defaultToken;
    private string deviceId;
    /// <summary>
    /// True once the browser has been opened. Only Start clears it, so Update launches the browser
    /// at most once per run.
    /// </summary>
    private bool browserLaunched;
    /// <summary>
    /// Set by SignInPopup and cleared if the user declines. Update launches the browser only while
    /// this is true.
    /// </summary>
    private bool browserLaunchNeeded;
    public static AuthManager _instance;
    static Action<bool, string, string> abb;
    // Enums
    private enum AuthorizationStatus
    {
        not_authorized = 0,
        authorized = 1
    }

    private enum AuthInitStatus
    {
        not_initialised = 0,
        initialised = 1
    }

    private enum UrlOpened
    {
        /// <summary>
        /// isTrue is 0 and isFalse is 1, the reverse of the other enums. Reads default to isFalse,
        /// so a missing key means no URL was opened.
        /// </summary>
        isTrue = 0,
        isFalse = 1,
    }

    [System.Serializable]
    private class AuthenticationData
    {
        public string authToken;
    }

    /// <summary>
    /// Initialise the authorization.
    /// </summary>
    private void Awake()
    {
        // Only the first instance survives and becomes the shared one; later copies are destroyed.
        if (Instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            // Remove from Parent object
            transform.parent = null;
            // Don't Destroy
            DontDestroyOnLoad(gameObject);
            _instance = this;
        }
        AndroidJavaObject buildClass = new AndroidJavaObject("android.os.Build");
        // The Android build serial is the device_id sent with every server request and with the
        // login URL.
        deviceId = buildClass.GetStatic<string>("SERIAL");
    }

    /// <summary>
    /// creates a URL, get updated from the server
    /// </summary>
    private void Start()
    {
        browserLaunched = false;
        browserLaunchNeeded = false;
        // These must be read before any request coroutine starts, because InitAuth, WebRequest and
        // OpenURL build their URLs from them.
        clientId = WebRequestManager.Instance.ClientName;
        registrationURL = WebRequestManager.Instance.ServerURL;
        // In bypass mode no server call is made, and redirect_uri keeps whatever value it already
        // had.
        if (BypassAuth())
            return;

        // A device that was never initialised is deregistered first. An initialised device that is
        // not yet authorized is checked with the server instead.
        if (!AuthInitialised())
        {
            StartCoroutine(InitAuth());
        }
        else
        {
            // Check once on start with the server and get auth and coil refresh tokens if they have already been authorised
            if (!IsAuthorized())
            {
                CheckAuthorization();
            }
        }

        string platformString = "cardboard";
        if (PlatformManager.IsOVR())
            platformString = "ovr";

        // For example, client id "abc" on a non-OVR device ends the scheme with "-abc-cardboard".
        redirect_uri = string.Format("taldevik-{0}-{1}://com.taldevik.connected", clientId, platformString);
    }

    private void Update()
    {
        // Checking health and safety menu is open, if it is and the browser has not been opened then open up browser
        if (PlatformManager.IsOVR() && AuthInitialised() && !IsAuthorized() && !browserLaunched && !OVRPlugin.userPresent && browserLaunchNeeded)
        {
            browserLaunched = true;
            OpenURL();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (BypassAuth())
            return;
        // Check if paused and re-open and check for authorization again
        if (!pause && !IsAuthorized() && AuthInitialised())
        {
            CheckAuthorization();
        }
    }

    /// <summary>
    /// Checks if the authorization has been initialised on this device.
    /// <returns>if Yes, return TRUE, else FALSE</returns>
    /// </summary>
    public bool AuthInitialised()
    {
        if (BypassAuth())
            return true;

        bool result = false;

        // A missing key counts as not initialised. Any stored value other than 0 or 1 also yields
        // false.
        int initensation = PlayerPrefs.GetInt(AuthInitKey, (int)AuthInitStatus.not_initialised);

        if (initensation == (int)AuthInitStatus.not_initialised)
        {
            result = false;
        }
        else if (initensation == (int)AuthInitStatus.initialised)
        {
            result = true;
        }

        return result;
    }

    IEnumerator InitAuth()
    {
        // Posts the device and lowercased client id to the deregisterdevice endpoint for the
        // provider. Only a JSON reply whose "message" is "OK" marks auth as initialised.
        string url = registrationURL + "/deregisterdevice/" + identityProvider.ToLower() + "/";
        bool initStatus = false;

        WWWForm form = new WWWForm();
        form.AddField("device_id", deviceId);
        form.AddField("client_id", clientId.ToLower());
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.Send();

        if (www.isError)
        {
            Debug.Log("www error");
            if (Debug.isDebugBuild)
            {
                Debug.Log("Error making request to " + url + ":\n" + www.error);
            }
        }
        else
        {
            JSONNode jsonData = JSON.Parse(www.downloadHandler.text);
            // A body that does not parse, or has no "message", gives null, so the device stays
            // uninitialised.
            string message = jsonData != null && jsonData["message"] != null ? jsonData["message"].Value : null;
            Debug.Log("De-Auth Message:" + message);
            if (message == "OK")
            {
                PlayerPrefs.SetInt(AuthInitKey, (int)AuthInitStatus.initialised);
                initStatus = true;
            }
        }

        www.Dispose();

        if (OnAuthInit != null)
        {
            OnAuthInit(initStatus);
        }
    }

    /// <summary>
    /// Checks if the device is already authorized by the user to view content.
    /// <returns>if Yes, return TRUE, else FALSE</returns>
    /// </summary>
    public bool IsAuthorized()
    {
        if (BypassAuth())
            return true;

        bool result = false;

        // A missing key reads as not_authorized. Values other than 0 or 1 also return false.
        int authorization = PlayerPrefs.GetInt(AuthorizationKey, (int)AuthorizationStatus.not_authorized);

        if (authorization == (int)AuthorizationStatus.not_authorized)
        {
            result = false;
        }
        else if (authorization == (int)AuthorizationStatus.authorized)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Returns the decrypted stored token, the default token in bypass mode, or the TokenNotFound
    /// text rather than null when none is available.
    /// </summary>
    public string GetAuthToken()
    {
        if (BypassAuth())
            return defaultToken;

        string token;

        if (IsAuthorized())
        {
            string encrAppAuthToken = PlayerPrefs.GetString(AppAuthToken);

            // An authorized flag with no stored token is treated as not authorized. The flag is
            // cleared so later checks see the real state.
            if (encrAppAuthToken == null || encrAppAuthToken.Length < 1)
            {
                token = TokenNotFound;

                // set the authorizaion to false because we're not authorized.
                PlayerPrefs.SetInt(AuthorizationKey, (int)AuthorizationStatus.not_authorized);
            }
            else
            {
                //decrypt before returning
                token = AesHandler.Decrypt(encrAppAuthToken, AesHandler.encryptionKey);
            }
        }
        else
        {
            token = TokenNotFound;

            // set the authorizaion to false because we're not authorized. it will help check in real time for authorization
            PlayerPrefs.SetInt(AuthorizationKey, (int)AuthorizationStatus.not_authorized);
        }

        return token;
    }

    /// <summary>
    /// Method called to reauthenticate the device
    /// </summary>
    public void SignInPopup(string messageToShow = SignInMessage)
    {
        if (BypassAuth())
            return; // Bypass auth called, avoiding the sign in popup

        // Database refreshing is paused while the dialog is up. The deny path restarts it; the
        // confirm path leaves it stopped.
        MainMenuManager.Instance.StopRefreshDatabaseCoroutine();

        browserLaunchNeeded = true;

        Action denyCallback = delegate{
            MainMenuManager.Instance.StartRefreshDatabaseCoroutine();
            browserLaunchNeeded = false;
        };

        Action confirmCallback = delegate
        {
            // On headsets the user is asked to take the headset off before the browser opens.
            if(!PlatformManager.IsMagicWindow())
            {
                AuthenticationDialog.Instance.ShowTakeOffHeadsetMessage();
            }
            browserLaunched = true;
            OpenURL();
        };

        AuthenticationDialog.Instance.ShowAuthenticateMessage(messageToShow, AuthenticationDialog.MessageTypes.Tutorial, denyCallback, confirmCallback);
    }

    private void OpenURL()
    {
        DeviceAnalytics.Instance.LogEvent_UserAuthLaunched();
        // The login URL carries the lowercased provider and client id, the device serial and
        // redirect_uri. redirect_uri must already be set by Start.
        string registerURL = string.Format("{0}/login/{1}/?client_id={2}&device_id={3}&redirect_uri={4}", registrationURL, identityProvider.ToLower(), clientId.ToLower(), deviceId, redirect_uri);
        Debug.Log(registerURL);
        // Marks the URL as opened so the next "Authorized" reply shows the congratulations message
        // and saves the auth version.
        PlayerPrefs.SetInt(UrlOpenedKey, (int)UrlOpened.isTrue);

        AndroidJavaObject launchBrowserObj = null;
        AndroidJavaObject activity = null;

        if (launchBrowserObj == null)
        {
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            }

            using (AndroidJavaClass launchBrowserClass = new AndroidJavaClass("com.taldevikvr.launchbrowserplugin.LaunchBrowserClass"))
            {
                if (launchBrowserClass != null)
                {
                    launchBrowserObj = launchBrowserClass.CallStatic<AndroidJavaObject>("instance");
                    launchBrowserObj.Call("setContext", activity);

                    // The browser is launched on the Android UI thread, and the plugin object is
                    // disposed after the launch call.
                    activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                    {
                        launchBrowserObj.Call("launchBrowser", registerURL);
                        launchBrowserObj.Dispose();
                    }));
                    activity.Dispose();
                }

            }
        }

    }

    /// <summary>
    /// this method verifies the authenticated token from server side
    /// </summary>
    private void CheckAuthorization()
    {
        StartCoroutine(WebRequest());
    }

    /// <summary>
    /// Calls a webrequest.
    /// </summary>
    private IEnumerator WebRequest()
    {
        // Posts the same fields as InitAuth, but to the registerdevice endpoint. Only the reply
        // message "Authorized" counts as success.
        string url = registrationURL + "/registerdevice/" + identityProvider.ToLower() + "/";
        bool authStatus = false;

        WWWForm form = new WWWForm();
        form.AddField("device_id", deviceId);
        form.AddField("client_id", clientId.ToLower());
        UnityWebRequest www = UnityWebRequest.Post(url, form);
        yield return www.Send();


        if (www.isError)
        {
            Debug.Log("www error");
            if (Debug.isDebugBuild)
            {
                Debug.Log("Error making request to " + url + ":\n" + www.error);
            }
        }
        else
        {
            JSONNode jsonData = JSON.Parse(www.downloadHandler.text);
            string message = jsonData != null && jsonData["message"] != null ? jsonData["message"].Value : null;
            Debug.Log(message);
            if (message == "Authorized")
            {
                if (PlayerPrefs.GetInt (UrlOpenedKey, (int)UrlOpened.isFalse) == (int)UrlOpened.isTrue)
                {
                    AuthenticationDialog.Instance.ShowCongratulationsMessage();
                    PlayerPrefs.SetInt(UrlOpenedKey, (int)UrlOpened.isFalse);
                    // Saving the current minimum here keeps RefreshVersion from resetting a login
                    // that just happened. If no minimum was stored, 0 is saved.
                    PlayerPrefs.SetInt(AuthVersionKey, PlayerPrefs.GetInt(MinAuthVersionKey, 0));
                }

                // The server token is AES-encrypted before it goes into PlayerPrefs. GetAuthToken
                // decrypts it with the same key.
                string authToken = jsonData["auth_token"].Value;
                Debug.Log("AuthToken received");
                string encryptedAuthToken = AesHandler.Encrypt(authToken, AesHandler.encryptionKey);
                PlayerPrefs.SetString(AppAuthToken, encryptedAuthToken);


                PlayerPrefs.SetInt(AuthorizationKey, (int)AuthorizationStatus.authorized);

                authStatus = true;
            }
        }

        // Analytics record success or failure on every attempt, including network errors, which
        // count as failures.
        www.Dispose();

        if (authStatus)
        {
            DeviceAnalytics.Instance.LogEvent_UserAuthSuccess();
        }
        else
        {
            DeviceAnalytics.Instance.LogEvent_UserAuthFail();
        }

        // Listeners are notified only on Cardboard platforms, so other platforms get no completion
        // event from this method.
        if (OnAuthComplete != null && PlatformManager.IsCardboard())  // ==============================  HOT FIX
        {
            OnAuthComplete(authStatus);
        }
    }


    /// <summary>
    /// Checks whether the app version is compatible with the registered device
    /// </summary>
    public bool RefreshVersion()
    {
        if (BypassAuth())
            return false;

        // The server minimum is saved before the comparison so a later browser login can copy it
        // into AuthVersionKey.
        int minAuthVersion = MainMenuDataManager.instance.mainMenuDatabase.minAuthVersion;
        PlayerPrefs.SetInt(MinAuthVersionKey, minAuthVersion);
        int authVersion = PlayerPrefs.GetInt(AuthVersionKey, (int)0);

        // For example, with a minimum of 3 and a stored version of 2, an authorized device is
        // reset and true is returned. A missing stored version counts as 0.
        if (authVersion < minAuthVersion)
        {
            if (IsAuthorized())
            {
                ResetAuth();
                return true;
            }
        }

        else if (IsAuthorized())
        {
            // When the version is current, the stored token is handed to WebRequestManager and
            // account tokens are requested. The result is only logged, and false is returned.
            string authToken = GetAuthToken();
            Debug.Log("Auth Token set");
            WebRequestManager.Instance.SetToken(authToken);
            WebRequestManager.Instance.RequestAccountTokens((tokensLoaded, json, err) => {
                if (tokensLoaded)
                {
                    Debug.Log("Auth Valid: " + json);
                }
                else
                {
                    Debug.Log("Auth InValid: " + err);
                }
            });
        }

        return false;
    }

    /// <summary>
    /// Resets Auth and calls intail authorization again
    /// </summary>
    public void ResetAuth()
    {
        // After all six keys are deleted, AuthInitialised and IsAuthorized return false until
        // InitAuth receives "OK" again.
        PlayerPrefs.DeleteKey(AuthorizationKey);
        PlayerPrefs.DeleteKey(AuthInitKey);
        PlayerPrefs.DeleteKey(UrlOpenedKey);
        PlayerPrefs.DeleteKey(AppAuthToken);
        PlayerPrefs.DeleteKey(AuthVersionKey);
        PlayerPrefs.DeleteKey(MinAuthVersionKey);
        StartCoroutine(InitAuth());
    }

    public bool BypassAuth()
    {
        // Local-file mode, or the debug bypassAuth command, turns off all server checks and makes
        // the auth queries report success.
        if (DataEventsManager.instance.IsLocalFileMode())
            return true;

        return DebugCommandManager.Instance.debugCommands.bypassAuth;
    }

}
