/*
 * Downloads a text document from a URL and hands it to a callback, once or again every interval
 * until StopRefresh. A failed request goes to the error callback and ends the repeating; StartWebRequest()
 * with no arguments starts again with the last URL and callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace TaldeVik.Utils
{
    public class DownloadAndParseFromURL : MonoBehaviour
    {
        private string url;
        private bool repeat;
        private float intervalDelay;
        private Action<string> resultCallback;
        private Action<string> errorCallback;
        private Coroutine requestRoutine;

        public void StartWebRequest(string url, bool repeat, float intervalDelay, Action<string> ResultCallBackfunction, Action<string> ErrorCallbackFunction)
        {
            this.url = url;
            this.repeat = repeat;
            this.intervalDelay = intervalDelay;
            resultCallback = ResultCallBackfunction;
            errorCallback = ErrorCallbackFunction;
            StartWebRequest();
        }

        public void StartWebRequest()
        {
            StopRefresh();
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            requestRoutine = StartCoroutine(Request());
        }

        public void StopRefresh()
        {
            if (requestRoutine != null)
            {
                StopCoroutine(requestRoutine);
                requestRoutine = null;
            }
        }

        private IEnumerator Request()
        {
            do
            {
                using (var request = UnityWebRequest.Get(url))
                {
                    yield return request.SendWebRequest();

                    if (request.isNetworkError || request.isHttpError)
                    {
                        requestRoutine = null;
                        if (errorCallback != null)
                        {
                            errorCallback(request.error);
                        }

                        yield break;
                    }

                    if (resultCallback != null)
                    {
                        resultCallback(request.downloadHandler.text);
                    }
                }

                if (repeat)
                {
                    yield return new WaitForSeconds(intervalDelay);
                }
            } while (repeat);

            requestRoutine = null;
        }
    }
}
