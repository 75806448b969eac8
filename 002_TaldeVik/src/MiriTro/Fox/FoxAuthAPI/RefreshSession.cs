/*
 * Renews a session by sending an empty JSON object in a PUT to the session's refresh link, with
 * the current token in the Authorization header, and yields the new token from the response's
 * Authorization header.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace MiriTro.Fox.FoxAuthAPI
{
    public class RefreshSession
    {
        private const string ContentTypeHeaderValue = "application/vnd.session-service+json; version=1";
        private const string AcceptHeaderValue = "application/vnd.session-service+json; version=1";

        public IObservable<string> MakeRequest(string serverUrl, string authorization, CreateSession.SessionData sessionData)
        {
            // find refresh uri in session
            var refreshUri = sessionData.links.Where(link => link.rel == "refresh").Select(link => link.href).FirstOrDefault();
            // If no link has rel "refresh", refreshUri is null and the concatenation gives
            // serverUrl alone.
            var uri = serverUrl + refreshUri;
            var postData = "{}";
            
            var request = UnityWebRequest.Put(uri, postData);
            request.SetRequestHeader("Content-Type", ContentTypeHeaderValue);
            request.SetRequestHeader("Accept", AcceptHeaderValue);
            request.SetRequestHeader("Authorization", authorization);
            // The request is sent here, before anyone subscribes; a non-empty error becomes
            // OnError, and Finally disposes the UnityWebRequest on completion, error or
            // unsubscribe.
            return request.SendWebRequest().AsAsyncOperationObservable()
                .Where(wr => wr.isDone)
                .Select(wr =>
                {
                    if (!string.IsNullOrEmpty(wr.webRequest.error))
                    {
                        throw new Exception(wr.webRequest.error);
                    }
                    return wr.webRequest.GetResponseHeader("Authorization");
                })
                .Finally(() => request.Dispose());
        }
    }
}
