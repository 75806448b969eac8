// Stand-in for the UnityWebRequest constructor the older version's WebRequestManager calls: URL,
// method and the download / upload handlers given at once.
namespace UnityEngine.Networking
{
    public partial class UnityWebRequest
    {
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }
    }
}
