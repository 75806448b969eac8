/*
 * Implements the REST client on Unity networking and UniRx. GET and POST delegate to UniRx's
 * ObservableWWW. PATCH and DELETE build a UnityWebRequest inside a coroutine started on the
 * main-thread dispatcher and report through a Subject returned to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TaldeVik;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace TaldeVik
{
    public class UniRxRestClient : IRestClient
    {
        public IObservable<string> Get(string url, Dictionary<string, string> headers)
        {
            return ObservableWWW.Get(url, headers);
        }

        public IObservable<string> Post(string url, WWWForm form, Dictionary<string, string> headers)
        {
            return ObservableWWW.Post(url, form, headers);
        }

        /// <summary>
        /// The coroutine starts at once, not on subscription, and a Subject passes each
        /// notification only to observers subscribed at that moment. The result of a sent request
        /// arrives after the request's yield, so subscribing right after the call receives it.
        /// </summary>
        public IObservable<string> Patch(string url, string payload, Dictionary<string, string> headers)
        {
            var subject = new Subject<string>();
            MainThreadDispatcher.StartCoroutine(SendPatchRequest(url, payload, headers, subject));
            return subject;
        }

        public IObservable<Unit> Delete(string url, Dictionary<string, string> headers)
        {
            var subject = new Subject<Unit>();
            MainThreadDispatcher.StartCoroutine(SendDeleteRequest(url, headers, subject));
            return subject;
        }

        /// <summary>
        /// Sends the payload as a UTF-8 body with the PATCH method, then emits the response text
        /// once and completes. Headers and payload must not be null, since they are enumerated and
        /// encoded. Network and HTTP errors, such as a 404 status, go to OnError as a
        /// UnityWebRequestErrorException.
        /// </summary>
        IEnumerator SendPatchRequest(string url, string payload, Dictionary<string, string> headers, IObserver<string> observer)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[MWWW] The URL can't be null or empty, aborting the request: " + url);
                observer.OnError(new ArgumentException("The URL can't be null or empty"));
                yield break;
            }

            // The using block disposes the request after the result has been delivered.
            using (var www = new UnityWebRequest(url, "PATCH"))
            {
                var data = Encoding.UTF8.GetBytes(payload);
                www.downloadHandler = new DownloadHandlerBuffer();
                www.uploadHandler = new UploadHandlerRaw(data);

                foreach (KeyValuePair<string, string> entry in headers)
                {
                    www.SetRequestHeader(entry.Key, entry.Value);
                }

                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    observer.OnError(new UnityWebRequestErrorException(www, www.error));
                }
                else
                {
                    observer.OnNext(www.downloadHandler.text);
                    observer.OnCompleted();
                }
            }
        }
        /// <summary>
        /// On success, emits Unit.Default and completes, discarding any response body. Network and
        /// HTTP errors go to OnError, and an empty URL fails with an ArgumentException without
        /// sending anything.
        /// </summary>
        IEnumerator SendDeleteRequest(string url, Dictionary<string, string> headers, IObserver<Unit> observer)
        {
            if (!string.IsNullOrEmpty(url))
            {
                using (var www = UnityWebRequest.Delete(url))
                {
                    www.downloadHandler = new DownloadHandlerBuffer();

                    foreach (KeyValuePair<string, string> entry in headers)
                    {
                        www.SetRequestHeader(entry.Key, entry.Value);
                    }

                    yield return www.SendWebRequest();
                    if (www.isNetworkError || www.isHttpError)
                    {
                        observer.OnError(new UnityWebRequestErrorException(www, www.error));
                    }
                    else
                    {
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("[WWW] SendDeleteRequest: url is null or empty");
                observer.OnError(new ArgumentException("url is null or empty"));
            }
        }
    }
}
