// Stand-in for UnityWebRequest's older error flag: a network or HTTP error.
namespace UnityEngine.Networking
{
    public partial class UnityWebRequest
    {
        public bool isError { get { return isNetworkError || isHttpError; } }
    }
}
