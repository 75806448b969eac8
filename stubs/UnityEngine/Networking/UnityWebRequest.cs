// Stand-ins for UnityEngine.Networking: UnityWebRequest does real HTTP (or reads a local file)
// through the transfer WWW uses; Send finishes the request before it returns, so the operation it
// hands back is already done. Download handlers keep what came back.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] received = new byte[0];

        public byte[] data { get { return received; } }
        public string text { get { return Encoding.UTF8.GetString(received); } }

        internal virtual void Receive(byte[] body, string url)
        {
            received = body;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; private set; }

        internal override void Receive(byte[] body, string url)
        {
            base.Receive(body, url);
            assetBundle = new AssetBundle(WWW.BundleName(url));
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        byte[] body;
        HttpResult result;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get { return result != null; } }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public long responseCode { get { return result == null ? 0 : result.status; } }

        /// <summary>True when no HTTP answer came (refused connection, missing file, …).</summary>
        public bool isNetworkError { get { return result != null && result.networkError != null; } }

        /// <summary>True when the answer's status is 400 or above.</summary>
        public bool isHttpError { get { return result != null && result.networkError == null && result.status >= 400; } }

        public string error
        {
            get { return result == null ? null : result.networkError ?? result.httpError; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, "DELETE");
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer(), body = formData.data };
            foreach (var h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT) { downloadHandler = new DownloadHandlerBuffer(), body = bodyData };
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData));
        }

        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation Send()
        {
            result = Http.Send(method, url, uploadHandler != null ? uploadHandler.data : body, requestHeaders);
            if (downloadHandler != null && result.networkError == null) downloadHandler.Receive(result.body, url);
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.Complete();
            return operation;
        }

        /// <summary>A header of the answer (null before the answer or when it has none).</summary>
        public string GetResponseHeader(string name)
        {
            string value;
            return result != null && result.headers.TryGetValue(name, out value) ? value : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return Send();
        }

        public void Abort()
        {
        }

        public void Dispose()
        {
        }
    }
}
