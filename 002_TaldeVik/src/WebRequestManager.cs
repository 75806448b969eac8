/*
 * A persistent singleton that builds backend URLs and runs GET and PATCH requests as coroutines.
 * The public Request methods compose an endpoint path. BuildRequestUrl then prefixes the server
 * URL, "api" and the API version. The MakeRequest path hands the response body to
 * DataEventsManager and reports only a success flag. The RequestEndpoint path returns the raw body
 * or the error text. Both paths run through MakeRequestCoroutine, which adds a bearer token when
 * asked and resets auth on account-token failures. SetToken must be called first for authenticated
 * requests to carry a header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class WebRequestManager : Coroutiner
{
    public static WebRequestManager Instance { get; private set; }

    [SerializeField]private DataEventsManager eventsManager = null;
    //URL Info
    [SerializeField] private string serverURL;
    public string ServerURL { get { return serverURL; } set { serverURL = value; } }
    [SerializeField] private string apiVersion;

    [SerializeField] private string clientName;
    public string ClientName { get { return clientName; } set { clientName = value; } }

    [SerializeField] private string testToken = null;
    private string authToken;

    [SerializeField] private string basicAuthUsername;
    [SerializeField] private string basicAuthPassword;

    private const string HttpVerbPatch = "PATCH";
    private const string AccountTokenEndPoint = "accounttokens/";
    private const string FoxProdBE = "https://prod-backend.example";
    private const string ClientFox = "partner-dev";

    /// <summary>
    /// The first instance becomes the singleton. It is detached to the scene root so
    /// DontDestroyOnLoad can keep it across scene loads. Any later copy is destroyed at once, so
    /// only one instance ever persists.
    /// </summary>
    private void Awake()
    {
        if(Instance==null)
        {
            Instance = this;
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// The token is read only by MakeRequestCoroutine, and only when needAuth is true. A null or
    /// empty token means no Authorization header is sent.
    /// </summary>
    public void SetToken(string token)
    {
        authToken = token;
    }

    /// <summary>
    /// requestURL is used exactly as given and never passes through BuildRequestUrl.
    /// </summary>
    public void RequestAndLoadURL(string requestURL,Action <bool,string >callback,bool needAuth=false)
    {
        RequestAbsoluteURL(requestURL, callback, needAuth);
    }


    /// <summary>
    /// The same as RequestAndLoadURL, except authentication defaults to on.
    /// </summary>
    public void RequestAndLoadReplays(string requestURL, Action<bool, string> callback, bool requireAuth = true)
    {
        RequestAndLoadURL(requestURL, callback, requireAuth);
    }
    public void RequestAndLoadMainMenuGames(Action<bool, string> callback)
    {
        string endpoint = string.Format("main_menus/{0}/", clientName);
        RequestAndLoadEndpoint(endpoint,callback);
    }

    public void RequestAndLoadSelectedGame(string gameID, Action<bool, string> callback)
    {
        string endpoint = string.Format("games/{0}/", gameID);
        RequestAndLoadEndpoint(endpoint, callback);
    }
    public void RequestAndLoadPOVs(string gameID, Action<bool, string> callback)
    {
        string endpoint = string.Format("games/{0}/povs/?{1}", gameID, MediaCapabilityUtils.GetMediaCapabilityQueryString());
        RequestAndLoadEndpoint(endpoint, callback);
    }
    /// <summary>
    /// Unlike RequestAndLoadPOVs, the response body goes back to the caller instead of to the
    /// events manager.
    /// </summary>
    public void RequestPOVs (string gameID, Action<bool, string,string> callback)
    {
        string endpoint = string.Format("games/{0}/povs/?{1}", gameID, MediaCapabilityUtils.GetMediaCapabilityQueryString());
       
        RequestEndpoint(endpoint, callback);
    }
    public void RequestAccountTokens(Action<bool, string, string> callback)
    {
        string endpoint = AccountTokenEndPoint;
        // Auth is forced on. This endpoint also gets special handling in MakeRequestCoroutine,
        // both on a 403 and on success.
        RequestEndpoint(endpoint, callback,true);
    }

    public void RequestGameEvents(string gameID,string lastTimestamp,Action<bool, string, string> callback)
    {
        string endpoint = "events/?game=" + gameID;
        // For example, gameID "12" with lastTimestamp "t" gives "events/?game=12&since=t". Values
        // are appended without escaping.
        if(string.IsNullOrEmpty(lastTimestamp)==false)
        {
            endpoint = endpoint + "&since=" + lastTimestamp;
        }

        RequestEndpoint(endpoint, callback);
    }

    public void PatchPOVs(string gameID, string body)
    {
        string endpoint = string.Format("games/{0}/povs/", gameID);
        PatchRequest(endpoint, body);
    }

    string BuildRequestUrl( string endpoint)
    {
        return string.Format("{0}/{1}/{2}/{3}", serverURL, "api", apiVersion, endpoint);
    }

    private void RequestEndpoint( string endpoint, Action<bool, string,string> completionCallback,bool needAuth=false)
    {
        // Success yields (true, body, null) and failure yields (false, null, error).
        // completionCallback is invoked without a null check, so it must be non-null.
        Action<UnityWebRequest> successCallback = (UnityWebRequest wr) =>
        {
            completionCallback.Invoke(true, wr.downloadHandler.text, null);
        };

        Action<UnityWebRequest> errorCallback = (UnityWebRequest wr) =>
        {
            completionCallback.Invoke(false, null, wr.error);
        };

        string url = BuildRequestUrl(endpoint);
        StartPersistentCoroutine(MakeRequestCoroutine(url, successCallback, errorCallback, needAuth));
    }
    private void RequestAndLoadEndpoint(string endpoint, Action<bool, string> completionCallback)
    {
        string requestURL = BuildRequestUrl( endpoint);
        MakeRequest(requestURL, completionCallback);
    }
    private void RequestAbsoluteURL(string requestURL, Action<bool, string> completionCallback,bool needAuth=false)
    {
        MakeRequest(requestURL, completionCallback,needAuth);
    }
    void PatchRequest(string endpoint, string body)
    {
        string url = BuildRequestUrl(endpoint);
        StartCoroutine(PatchRequestCoroutine(url, body));
    }
    /// <summary>
    /// Uses HTTP Basic auth built from the inspector username and password, not the bearer token.
    /// The outcome is only logged, with no callback.
    /// </summary>
    IEnumerator PatchRequestCoroutine(string uploadURL, string body)
    {
        byte[] data = Encoding.UTF8.GetBytes(body);
        UploadHandlerRaw uploadHandler = new UploadHandlerRaw(data);
        UnityWebRequest wr = new UnityWebRequest(uploadURL, HttpVerbPatch, null, uploadHandler);
        string authToken = Convert.ToBase64String(Encoding.Default.GetBytes(basicAuthUsername + ":" + basicAuthPassword));
        wr.SetRequestHeader("Authorization", "Basic " + authToken);
        wr.SetRequestHeader("Content-Type", "application/json");
        wr.Send();

        Debug.Log("Uploading JSON...Please wait. Do not attempt to resend until this process completes.");
        while (wr.isDone == false)
        {
            yield return null;
        }
        if (IsSuccess(wr.responseCode) == false)
        {
            Debug.Log("Failed to upload with response code: " + wr.responseCode);
        }
        else
        {
            Debug.Log("Successfully upload with response code: " + wr.responseCode);
        }
        wr.Dispose();
    }
 
    /// <summary>
    /// On success, completionCallback receives (true, empty string) only once UpdateElement invokes
    /// its continuation. On failure, the second argument carries wr.error.
    /// </summary>
    private void MakeRequest(string requestURL, Action<bool, string> completionCallback,bool needAuth=false)
    {
        Action<UnityWebRequest> successCallback = (UnityWebRequest wr) =>
        {
            eventsManager.UpdateElement(wr.downloadHandler.text, () =>
            {
                completionCallback.Invoke(true, string.Empty);
            });
        };

        Action<UnityWebRequest> errorCallback = (UnityWebRequest wr) =>
        {
            if (completionCallback != null) completionCallback.Invoke(false, wr.error);
        };

        StartPersistentCoroutine(MakeRequestCoroutine(requestURL, successCallback, errorCallback,needAuth));
    }

   

    IEnumerator MakeRequestCoroutine(string requestURL, Action<UnityWebRequest> successCallback, Action<UnityWebRequest> errorCallback,bool needAuth)
    {
        UnityWebRequest wr = UnityWebRequest.Get(requestURL);
        if(needAuth==true && string.IsNullOrEmpty(authToken)==false)
            wr.SetRequestHeader("Authorization", "Bearer " + authToken);
        // Every request carries this version header with the value 3.
        wr.SetRequestHeader("TaldeVik-Version", 3.ToString());

        yield return wr.Send();

        // Waits extra frames if the request is still not done after Send yields.
        while (wr.isDone == false)
        {
            yield return null;
        }

        // A request fails if its status is outside 200–299 or any error text is set, so a 2xx
        // response with an error still counts as a failure.
        if (((IsSuccess(wr.responseCode) == false) || (string.IsNullOrEmpty(wr.error) == false)))
        {
            Debug.LogError("Error making request to " + requestURL + "\n error message:" + wr.error + "\n http code:" + wr.responseCode);
            // A 403 from any URL containing the account-token path resets auth before the error
            // callback runs.
            if (wr.responseCode == 403 && requestURL.Contains(AccountTokenEndPoint))
            {
                Debug.Log("Auth To be Reset in the Web request");
                AuthManager.Instance.ResetAuth();
            }
            if (errorCallback != null) errorCallback(wr);
        }
        else
        {
            // Only when the server URL and client name match both hard-coded constants, an
            // account-token response counts as success only if its body contains the marker
            // substring. Otherwise auth is reset and the error callback runs.
            if (requestURL.Contains(AccountTokenEndPoint) && serverURL == FoxProdBE && clientName == ClientFox)
            {
                if (wr.downloadHandler.text.Contains("zentatia_epg"))
                {
                    if (successCallback != null) successCallback(wr);
                }
                else
                {
                    AuthManager.Instance.ResetAuth();
                    if (errorCallback != null) errorCallback(wr);
                }
            }
            else
            {
                if (successCallback != null) successCallback(wr);
            }
        }
        // Disposal happens after the callbacks return, so they must read the response text
        // synchronously.
        wr.Dispose();
    }

    /// <summary>
    /// For example, 204 returns true, while 300 and 0 (no response) return false.
    /// </summary>
    bool IsSuccess(long responseCode)
    {
        return (200 <= responseCode && responseCode < 300);
    }
}
