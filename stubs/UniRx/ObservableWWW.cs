// Stand-in for UniRx's ObservableWWW and WWWErrorException: each request is a UnityEngine.WWW made
// when the observable is subscribed and followed by a coroutine on the MainThreadDispatcher, which
// hands the answer on from the next frame on, as in the engine; a WWW that ends with an error becomes
// WWWErrorException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Rx.Select(GetWWW(url, headers, progress), www => www.text);
        }

        public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Request(() => headers == null ? new WWW(url) : new WWW(url, null, headers), progress);
        }

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress = null)
        {
            return Rx.Select(Request(() => new WWW(url, postData, headers ?? new Dictionary<string, string>()), progress), www => www.text);
        }

        public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress = null)
        {
            return Request(() => new WWW(url, postData, headers ?? new Dictionary<string, string>()), progress);
        }

        public static IObservable<string> Post(string url, WWWForm content, IProgress<float> progress = null)
        {
            return Post(url, content, null, progress);
        }

        public static IObservable<string> Post(string url, WWWForm content, Dictionary<string, string> headers, IProgress<float> progress = null)
        {
            var all = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
            foreach (var h in content.headers) all[h.Key] = h.Value;
            return Post(url, content.data, all, progress);
        }

        static IObservable<WWW> Request(Func<WWW> start, IProgress<float> progress)
        {
            return Observable.FromCoroutine<WWW>(observer => Fetch(start(), observer, progress));
        }

        static IEnumerator Fetch(WWW www, IObserver<WWW> observer, IProgress<float> progress)
        {
            using (www)
            {
                // The engine's transfer is never seen done in the frame it starts: the answer comes on a later frame.
                yield return null;
                while (!www.isDone)
                {
                    if (progress != null) progress.Report(www.progress);
                    yield return null;
                }
                if (progress != null) progress.Report(www.progress);
                if (!string.IsNullOrEmpty(www.error))
                {
                    observer.OnError(new WWWErrorException(www, www.text));
                }
                else
                {
                    observer.OnNext(www);
                    observer.OnCompleted();
                }
            }
        }
    }

    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public bool HasResponse { get; private set; }
        public string Text { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        public WWW WWW { get; private set; }

        public WWWErrorException(WWW www, string text) : base(www.error)
        {
            WWW = www;
            Text = text;
            RawErrorMessage = www.error;
            ResponseHeaders = www.responseHeaders;
            HasResponse = false;
            // The status is the first number of the error ("404 Not Found") or of the status line.
            string status;
            var source = ResponseHeaders != null && ResponseHeaders.TryGetValue("STATUS", out status) ? status : RawErrorMessage;
            foreach (var part in (source ?? "").Split(' '))
            {
                int code;
                if (part.Length == 3 && int.TryParse(part, out code))
                {
                    StatusCode = (HttpStatusCode)code;
                    HasResponse = true;
                    break;
                }
            }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Text) ? RawErrorMessage : RawErrorMessage + " " + Text;
        }
    }
}
