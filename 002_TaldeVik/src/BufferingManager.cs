/*
 * Turns movie player state changes into start and end buffering calls on registered listeners.
 * Each player gets one record that holds a state handler; the handler only sets a flag, true while
 * the state is Preparing or Buffering. A persistent coroutine started in Awake checks every record
 * once per frame. When a flag differs from its value at the last check, the coroutine calls every
 * listener of that player, so listeners are notified on the coroutine's frame and not inside the
 * player's callback. Awake creates the map, so it must run before any registration.
 */
using TaldeVik;
using TaldeVik.MediaPlayer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BufferingManager : Coroutiner
{
    public interface IBufferingListener
    {
        void HandleStartBuffering();
        void HandleEndBuffering();
    }

    /// <summary>
    /// Per-player record. The delegate is kept so the same instance can be unsubscribed later, and
    /// wasBuffering holds the flag as seen at the previous poll.
    /// </summary>
    private class MoviePlayerBufferingData
    {
        public System.Action<MediaPlayerBase.PlayerState> onStateChanged;

        public bool playerBuffering = false;
        public bool wasBuffering = false;
        public List<IBufferingListener> bufferingListeners = new List<IBufferingListener>();
    }

    private Dictionary<MoviePlayer, MoviePlayerBufferingData> bufferingListenerMap;
    public static BufferingManager Instance { get; private set; }

    public void RegisterBufferingListener(IBufferingListener listener, MoviePlayer moviePlayer)
    {
        // Only the first registration for a player subscribes a handler. Later registrations just
        // append, so two listeners on one player share one subscription. A new record starts with
        // playerBuffering false whatever the player's current state, and only turns true on the
        // next state change.
        if (!bufferingListenerMap.ContainsKey(moviePlayer))
        {
            var bd = new MoviePlayerBufferingData();

            bd.onStateChanged = state => 
            {
                // Preparing and Buffering both count as buffering, so a change from Preparing to
                // Buffering leaves the flag true and produces no notification.
                bd.playerBuffering = state == MediaPlayerBase.PlayerState.Preparing ||
                                      state == MediaPlayerBase.PlayerState.Buffering;
            };

            moviePlayer.onStateChanged += bd.onStateChanged;

            bufferingListenerMap[moviePlayer] = bd;
        }

        // List.Add allows duplicates, so a listener registered twice is called twice per change.
        bufferingListenerMap[moviePlayer].bufferingListeners.Add(listener);
    }

    public void UnregisterBufferingListener(IBufferingListener listener, MoviePlayer moviePlayer)
    {
        // The player must already be registered, because the Dictionary indexer throws
        // KeyNotFoundException for a missing key. List.Remove removes only the first occurrence of
        // the listener.
        bufferingListenerMap[moviePlayer].bufferingListeners.Remove(listener);

        // When the last listener leaves, the handler is detached and the record dropped, so a
        // later registration starts again from wasBuffering false.
        if (bufferingListenerMap[moviePlayer].bufferingListeners.Count == 0)
        {
            moviePlayer.onStateChanged -= bufferingListenerMap[moviePlayer].onStateChanged;
            bufferingListenerMap.Remove(moviePlayer);
        }
    }

    private void Awake()
    {
        Instance = this;

        bufferingListenerMap = new Dictionary<MoviePlayer, MoviePlayerBufferingData>();
        StartPersistentCoroutine(UpdateCoroutine());
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            foreach (var bd in bufferingListenerMap.Values)
            {
                // Example: playerBuffering true and wasBuffering false calls HandleStartBuffering
                // on each listener. On the next frame both are true, so nothing is called.
                if (bd.playerBuffering != bd.wasBuffering)
                {
                    foreach (var listener in bd.bufferingListeners)
                    {
                        if (bd.playerBuffering)
                        {
                            listener.HandleStartBuffering();
                        }
                        else
                        {
                            listener.HandleEndBuffering();
                        }
                    }
                }
                    
                // This runs even when nothing changed, so each record always holds the value from
                // this frame's poll.
                bd.wasBuffering = bd.playerBuffering;
            }

            yield return null;
        }
    }
}
