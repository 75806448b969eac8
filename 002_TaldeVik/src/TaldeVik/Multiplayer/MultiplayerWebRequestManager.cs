/*
 * Wraps the game's backend calls for the friends list, friend requests, cancelling a friend
 * request and login as Unity coroutines started through UniRx's MainThreadDispatcher. Each public
 * method builds a URL and hands it to one of three private request coroutines (GET, DELETE or
 * POST). Those coroutines send the request, classify the status with IsError, and report either
 * the HTTP code or the parsed result through optional callbacks. The bearer header comes from the
 * static socialLoginToken, so it is shared by every instance and read at send time. While the
 * token is null, the header is just "Bearer " with nothing after it.
 */
using System;
using System.Collections;
using BackendObjects;
using TaldeVik.Configuration;
using TaldeVik.Social;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace TaldeVik.Multiplayer
{
    public class MultiplayerWebRequestManager
    {
        /// <summary>
        /// Copied from the build configuration once in the constructor, so later configuration
        /// changes do not reach an existing instance.
        /// </summary>
        private string clientId;
        private string registrationURL;
        /// Token used to validate social login requests
        public static string socialLoginToken = null;

        public MultiplayerWebRequestManager()
        {
            clientId = ConfigurationManager.BuildConfiguration.ClientId;
            registrationURL = ConfigurationManager.BuildConfiguration.ServerUrl;
        }

        /// <summary>
        /// The generic type of SendGetRequest is inferred from the callback, FriendsList here.
        /// Yielding on the started coroutine lets a caller that runs this as a coroutine resume
        /// only after the request has finished.
        /// </summary>
        public IEnumerator GetFriendsCoroutine(Action<FriendsList> onSuccessCallback = null, Action<long> onErrorCallback = null)
        {
            var url = registrationURL + "/api/v2/friends/";
            yield return MainThreadDispatcher.StartCoroutine(
                SendGetRequest(url, onSuccessCallback, onErrorCallback)
             );

        }
        /// <summary>
        /// Same shape as GetFriendsCoroutine, but the body is deserialized as FriendRequests.
        /// </summary>
        public IEnumerator GetFriendRequestsCoroutine(Action<FriendRequests> onSuccessCallback = null, Action<long> onErrorCallback = null)
        {
            var url = registrationURL + "/api/v2/friend-requests/";
            yield return MainThreadDispatcher.StartCoroutine(
                SendGetRequest(url, onSuccessCallback, onErrorCallback)
             );

        }

        /// <summary>
        /// responseURL is used exactly as given, without the server prefix, so it must already be a
        /// full address. The method returns at once, and the outcome arrives through the callbacks.
        /// </summary>
        public void CancelFriendRequest(string responseURL, Action onSuccessCallback, Action<long> onErrorCallback)
        {
            MainThreadDispatcher.StartCoroutine(
                SendDeleteRequest(responseURL, onSuccessCallback, onErrorCallback)
            );
        }

        /// <summary>
        /// The url argument is a path appended to the configured server address. The form is posted
        /// with useAuth false, so no Authorization header is sent.
        /// </summary>
        public void SendLoginData(string url, string accessToken, Action<LoginData> onSuccessCallback, Action<long> onErrorCallback)
        {
            url = registrationURL + url;
            WWWForm form = new WWWForm();
            form.AddField("client_id", clientId);
            form.AddField("access_token", accessToken);

            MainThreadDispatcher.StartCoroutine(
                SendPostRequest(url, form, false, onSuccessCallback, onErrorCallback)
            );
        }


        #region Request methods
        /// <summary>
        /// An empty or null url is logged and the coroutine ends without invoking either callback.
        /// </summary>
        private IEnumerator SendGetRequest<T>(string url, Action<T> onSuccessCallback, Action<long> onErrorCallback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[MWWW] The URL can't be null or empty, aborting the request: " + url);
                yield break;
            }

            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                www.SetRequestHeader("Authorization", "Bearer " + socialLoginToken);
                yield return www.Send();

                if (IsError(www))
                {

                    if (onErrorCallback != null)
                    {
                        onErrorCallback(www.responseCode);
                    }
                    yield break;
                }

                var jsonData = SimpleJSON.JSON.Parse(www.downloadHandler.text);
                Debug.Log("ResponseCode:" + www.responseCode);
                Debug.Log("ResponseTxt" + www.downloadHandler.text);
                // The body is deserialized with Newtonsoft into T. A malformed body throws here,
                // before either callback runs.
                T message = JsonConvert.DeserializeObject<T>(www.downloadHandler.text);

                if (onSuccessCallback != null)
                {
                    onSuccessCallback(message);
                }
            }
        } //requestCoroutine

        /// <summary>
        /// Unlike GET and POST, success carries no data, so the response body is never parsed.
        /// </summary>
        private IEnumerator SendDeleteRequest(string url, Action onSuccessCallback, Action<long> onErrorCallback)
        {
            if (!string.IsNullOrEmpty(url))
            {
                using (UnityWebRequest www = UnityWebRequest.Delete(url))
                {
                    // UnityWebRequest.Delete creates no download handler, so a buffer is attached
                    // to let IsError read and log the server's response text.
                    www.downloadHandler = new DownloadHandlerBuffer();
                    www.SetRequestHeader("Authorization", "Bearer " + socialLoginToken);
                    yield return www.Send();

                    if (IsError(www))
                    {
                        if (onErrorCallback != null)
                        {
                            onErrorCallback(www.responseCode);
                        }



                    }
                    else
                    {
                        if (onSuccessCallback != null)
                        {
                            onSuccessCallback();
                        }
                    }
                }
            }
            else
            {
                // No callback is invoked in this case, so callers waiting on one are never
                // notified.
                Debug.LogError("[MWWW] SendDeleteRequest: url is null or empty");
            }
        }


        /// <summary>
        /// useAuth decides whether the shared token is sent. The login call passes false.
        /// </summary>
        private IEnumerator SendPostRequest<T>(string url, WWWForm form, bool useAuth, Action<T> onSuccessCallback, Action<long> onErrorCallback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[MWWW] The URL can't be null or empty, aborting the request: " + url);
                yield break;
            }

            using (UnityWebRequest www = UnityWebRequest.Post(url, form))
            {
                if (useAuth)
                {
                    www.SetRequestHeader("Authorization", "Bearer " + socialLoginToken);
                }

                yield return www.Send();

                if (IsError(www))
                {

                    if (onErrorCallback != null)
                    {
                        onErrorCallback(www.responseCode);
                    }
                    yield break;
                }
                Debug.Log(www.downloadHandler.text);
                T message = JsonConvert.DeserializeObject<T>(www.downloadHandler.text);

                if (onSuccessCallback != null)
                {
                    onSuccessCallback(message);
                }
            }
        }
        #endregion


        /// Returns true if there is an error
        private bool IsError(UnityWebRequest www)
        {
            // Only status codes 200 to 299 count as success. For example, 204 passes, while 301
            // and 404 are reported as errors with their code.
            if (www.responseCode >= 300 || www.responseCode < 200)
            {
                // The detailed log is written only in development builds. The true or false result
                // is the same either way.
                if (Debug.isDebugBuild)
                {
                    var serverResponse = (www.downloadHandler == null) ? "Could not find the downloadHanlder for this request. Please attach a download handler to be able to read the message sent by the server." : ((!string.IsNullOrEmpty(www.downloadHandler.text)) ? www.downloadHandler.text : "No server response.");
                    var systemError = (www.isNetworkError) ? www.error : "No system error.";

                    Debug.LogErrorFormat("MultiplayerWebRequest reponse error\nResponse Code: {0}\nServer Response: {1}\nSystem Error: {2}\nUrl: {3}", www.responseCode, serverResponse, systemError, www.url);
                }

                return true;
            }
            return false;
        }
    } //MultiplayerWebRequestManager
} //TaldeVik
