/*
 * Loads mosaic metadata from a URL or a content file and deserializes it in coroutines run by
 * UniRx's MainThreadDispatcher. Load picks the source, and both loaders pass the text to
 * ParseJson. ParseJson reports through the success or fail callbacks and keeps the last successful
 * result in mosaicMetaData. A separate update handler can be registered through the constructor or
 * SetUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;

namespace TaldeVik.VideoMosaic
{
    public class MosaicRepository {
        public MosaicMetaData mosaicMetaData;

        System.Action<MosaicMetaData> onUpdate;

        string mosaicURL;
        string subscriptionChannel;

        public MosaicRepository(string surrogateName, System.Action<MosaicMetaData> update = null)
        {
            SetUpdate(update);
        }

        /// <summary>
        /// Replaces any earlier handler with the given one; a null argument leaves the current
        /// handler in place.
        /// </summary>
        public void SetUpdate(System.Action<MosaicMetaData> update)
        {
            if(update != null)
            {
                onUpdate = null;
                onUpdate += update;
            }
        }

        public void Load(string path, bool isLocal, System.Action<MosaicMetaData> success = null, System.Action<System.Exception> fail = null)
        {
            mosaicURL = path;

            if (isLocal)
            {
                MainThreadDispatcher.StartCoroutine(LoadLocal(path, success, fail));
            }
            else
            {
                MainThreadDispatcher.StartCoroutine(LoadFromWeb(path, success, fail));
            }
        }

        /// <summary>
        /// Waits for the WWW request, then reads the error and text before disposing it. A request
        /// error is reported through fail without any parsing.
        /// </summary>
        IEnumerator LoadFromWeb( string path, System.Action<MosaicMetaData> success, System.Action<System.Exception> fail)
        {
            WWW request = new WWW(path);

            yield return request;

            string error = request.error;
            string text = error == null ? request.text : null;
            request.Dispose();

            if (error != null)
            {
                if (fail != null)
                {
                    fail(new System.Exception(error));
                }
            }
            else
            {
                yield return MainThreadDispatcher.StartCoroutine(ParseJson(text, success, fail));
            }
        }

        /// <summary>
        /// Converts the content path to an absolute one, reads the whole file at once, then parses
        /// it.
        /// </summary>
        IEnumerator LoadLocal(string path, System.Action<MosaicMetaData> success, System.Action<System.Exception> fail)
        {
            string absolutePath = PathUtils.ConvertContentPathToAbsolute(path);
            string file = File.ReadAllText(absolutePath);

           yield return MainThreadDispatcher.StartCoroutine(ParseJson(file, success, fail));
            
        }

        /// <summary>
        /// Advances the DeserializeJob's WaitFor enumerator, yielding one frame per step, and then
        /// reads its output. A null output counts as failure. On success the callback runs first
        /// and mosaicMetaData is assigned afterwards.
        /// </summary>
        IEnumerator ParseJson(string json, System.Action<MosaicMetaData> success, System.Action<System.Exception> fail)
        {
            DeserializeJob<MosaicMetaData> jsonThread = new DeserializeJob<MosaicMetaData>(json);

            IEnumerator waitFor = jsonThread.WaitFor();
            while (waitFor.MoveNext())
            {
                yield return null;
            }

            var data = jsonThread.output;
            if(data != null)
            {
                if (success != null)
                {
                    success(data);
                }

                this.mosaicMetaData = data;
            }
            else
            {
                if(fail != null)
                {
                    fail(new System.Exception("FAILED TO LOAD MOSAIC JSON"));
                }
            }
        }

        /// <summary>
        /// Forwards data to the handler set by SetUpdate; does nothing when none is set.
        /// </summary>
        void UpdateData(MosaicMetaData data)
        {
            if (onUpdate != null)
            {
                onUpdate(data);
            }
        }
    }
}
