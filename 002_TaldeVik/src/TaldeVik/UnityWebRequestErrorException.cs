/*
 * A web request the server answered with an HTTP error, or that failed to reach it (StatusCode 0)
 * (raised by UniRxRestClient); callers branch on StatusCode.
 */
using System;
using System.Net;
using UnityEngine.Networking;

namespace TaldeVik
{
    public class UnityWebRequestErrorException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public UnityWebRequestErrorException(UnityWebRequest request, string error) : base(error)
        {
            StatusCode = (HttpStatusCode)request.responseCode;
        }
    }
}
