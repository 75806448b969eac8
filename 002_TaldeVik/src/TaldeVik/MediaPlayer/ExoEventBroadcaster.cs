/*
 * Receives string messages from the native side on one named GameObject and republishes them as
 * static C# events, so subscribers need no reference to the object. The first instance to run
 * Start claims Instance, and any later one destroys its own GameObject. Each handler does nothing
 * when its event has no subscribers.
 */
using System;
using UnityEngine;

namespace TaldeVik.MediaPlayer
{
    /// <summary>
    ///   A class for routing messages from ExoPlayerNative.jar (specifically, ExoPlayerNativeCallbackHandler)
    ///   to whoever needs them in Unity land. Visible to both native code and to other managed
    ///   code.
    /// </summary>
    public class ExoEventBroadcaster : MonoBehaviour
    {
        /// <summary>
        /// These events are static and outlive any instance, so subscribers must remove their
        /// handlers themselves.
        /// </summary>
        public static event Action<ExoPlaybackState, bool> onStateChanged;
        public static event Action<string> onError;

        public static event Action<string> logDebug;
        public static event Action<string> logWarning;
        public static event Action<string> logError;

        public static ExoEventBroadcaster Instance { get; private set; }

        private void Start()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // DestroyImmediate removes the duplicate at once instead of at the end of the
                // frame.
                DestroyImmediate(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Exo_OnStateChanged(string args)
        {
            // The incoming argument is of the form: "playWhenReady | exoState"
            string[] argTokens = args.Split('|');
            // Example: "true|3" gives playWhenReady true and the integer 3 cast to
            // ExoPlaybackState. "true|3|x" is logged and dropped. Text that is not a boolean or an
            // integer makes Convert throw FormatException.
            if (argTokens.Length == 2)
            {
                bool playWhenReady = Convert.ToBoolean(argTokens[0]);
                // The cast is not range-checked, so an integer with no named member is still
                // passed on.
                ExoPlaybackState exoState = (ExoPlaybackState) Convert.ToInt32(argTokens[1]);

                if (onStateChanged != null)
                {
                    onStateChanged.Invoke(exoState, playWhenReady);
                }
            }
            else
            {
                Debug.LogError("Retrieved invalid params from LLPlayer.onStateChanged(): " + args);
            }
        }

        private void Exo_OnError(string args)
        {
            if (onError != null)
            {
                // The native text is passed through as is.
                onError.Invoke(args);
            }
        }

        private void Exo_LogDebug(string message)
        {
            if (logDebug != null)
            {
                logDebug.Invoke(message);
            }
        }

        private void Exo_LogWarning(string message)
        {
            if (logWarning != null)
            {
                logWarning.Invoke(message);
            }
        }

        private void Exo_LogError(string message)
        {
            if (logError != null)
            {
                logError.Invoke(message);
            }
        }
    }
}
