/*
 * Routes typed events through per-key handler tables. Each closed EventManager<TKey, TEventArgs>
 * type keeps one lazily created instance, and the static EventManager facade forwards AddListener,
 * AddListenerOnce, RemoveListener and Raise to the instance that matches the key and argument
 * types. Persistent handlers and one-shot handlers live in separate dictionaries: Raise runs the
 * persistent ones, then the one-shot ones, and then drops the one-shot entry. RemoveAllListeners
 * fires a shared static event that each created instance subscribed to, which clears its tables
 * and empties its singleton slot.
 */
using System;
using System.Collections.Generic;

namespace TaldeVik
{
    public class EventManager<TKey, TEventArgs> where TEventArgs : EventArgs
    {
        /// <summary>
        /// Static per closed generic type, so each TKey and TEventArgs pairing has its own instance
        /// and its own handler tables.
        /// </summary>
        public static EventManager<TKey, TEventArgs> _instance;
        public static EventManager<TKey, TEventArgs> Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EventManager<TKey, TEventArgs>();
                    // Subscribes again on each creation; after a reset, the next access builds a
                    // new instance, and OnRemoveAllEvents acts only on whichever instance is
                    // current.
                    EventManager.RemoveManagersEvent += OnRemoveAllEvents;
                }
                return _instance;
            }
        }

        private static void OnRemoveAllEvents()
        {
            if (_instance != null)
                _instance.Remove();
        }

        private Dictionary<TKey, EventHandler<TEventArgs>> _eventsDict = new Dictionary<TKey, EventHandler<TEventArgs>>();
        private Dictionary<TKey, EventHandler<TEventArgs>> _onceEventsDict = new Dictionary<TKey, EventHandler<TEventArgs>>();

        private EventManager() { }
        ~EventManager()
        {
            Remove();
        }

        /// <summary>
        /// Empties the static slot only while it still points at this instance, so a stale instance
        /// cannot reset a newer one.
        /// </summary>
        internal void Remove()
        {
            _eventsDict.Clear();
            _onceEventsDict.Clear();
            if (_instance == this)
                _instance = null;
        }

        /// <summary>
        /// Detects duplicates by delegate equality, meaning the same target and method.
        /// forceRegistry skips that check, so the same handler can be attached more than once and
        /// then runs once per attachment.
        /// </summary>
        internal void AddListener(TKey key, EventHandler<TEventArgs> eventHandler, bool forceRegistry = false)
        {
            // add new key
            if (!_eventsDict.ContainsKey(key))
                _eventsDict[key] = eventHandler;
            else
            {
                bool toRegister = true;
                // check to ensure listener not previously registered
                if (!forceRegistry && _eventsDict[key] != null)
                {
                    foreach (EventHandler<TEventArgs> callback in _eventsDict[key].GetInvocationList())
                    {
                        if (eventHandler == callback)
                        {
                            toRegister = false;
                            break;
                        }
                    }
                }
                if (toRegister)
                {
                    // A key maps to null after its last handler is removed, and Delegate.Combine
                    // with a null first argument simply yields the new handler.
                    _eventsDict[key] = (EventHandler<TEventArgs>)Delegate.Combine(_eventsDict[key], eventHandler);
                }
            }
        }

        /// <summary>
        /// Combines without a duplicate check, so adding the same handler twice makes it run twice
        /// on the next Raise.
        /// </summary>
        internal void AddListenerOnce(TKey key, EventHandler<TEventArgs> eventHandler)
        {
            // add new key
            if (!_onceEventsDict.ContainsKey(key))
                _onceEventsDict[key] = eventHandler;
            else
            {
                _onceEventsDict[key] = (EventHandler<TEventArgs>)Delegate.Combine(_onceEventsDict[key], eventHandler);
            }
        }


        /// <summary>
        /// Returns true only when the handler was found under the key. The key stays in the table
        /// when its last handler goes, and its value becomes null.
        /// </summary>
        internal bool RemoveListener(TKey key, EventHandler<TEventArgs> eventListener)
        {
            if (!_eventsDict.ContainsKey(key))
                return false;

            // check that the listener is registered
            if (_eventsDict[key] != null)
            {
                foreach (EventHandler<TEventArgs> callback in _eventsDict[key].GetInvocationList())
                {
                    if (eventListener == callback)
                    {
                        if (_eventsDict[key] != null)
                            _eventsDict[key] = (EventHandler<TEventArgs>)Delegate.Remove(_eventsDict[key], eventListener);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Skips missing keys and null entries silently; e defaults to null because TEventArgs is
        /// constrained to a class.
        /// </summary>
        internal void Raise(TKey key, object sender = null, TEventArgs e = default(TEventArgs))
        {
            if (_eventsDict.ContainsKey(key) && _eventsDict[key] != null)
            {
                _eventsDict[key](sender, e);
            }
            // once
            if (_onceEventsDict.ContainsKey(key) && _onceEventsDict[key] != null)
            {
                _onceEventsDict[key](sender, e);
                // Removal follows invocation, so an exception from a handler leaves the one-shot
                // entry in place. One-shot handlers added for this key while it runs are dropped
                // along with it.
                _onceEventsDict.Remove(key);
            }
        }
    }

    public class EventManager
    {
        internal static event Action RemoveManagersEvent;

        /// <summary>
        /// The LLEvent&lt;TEventArgs&gt; key fixes the argument type at the call site, and the call
        /// reaches the same manager instance that the general TKey overload would use for that key.
        /// </summary>
        public static void AddListener<TEventArgs>(LLEvent<TEventArgs> key, EventHandler<TEventArgs> eventHandler, bool forceRegistry = false) where TEventArgs : EventArgs
        {
            EventManager<LLEvent<TEventArgs>, TEventArgs>.Instance.AddListener(key, eventHandler, forceRegistry);
        }

        public static void RemoveListener<TEventArgs>(LLEvent<TEventArgs> key, EventHandler<TEventArgs> eventHandler) where TEventArgs : EventArgs
        {
            EventManager<LLEvent<TEventArgs>, TEventArgs>.Instance.RemoveListener(key, eventHandler);
        }

        public static void AddListenerOnce<TEventArgs>(LLEvent<TEventArgs> key, EventHandler<TEventArgs> eventHandler) where TEventArgs : EventArgs
        {
            EventManager<LLEvent<TEventArgs>, TEventArgs>.Instance.AddListenerOnce(key, eventHandler);
        }

        public static void Raise<TEventArgs>(LLEvent<TEventArgs> key, object sender = null, TEventArgs eventArg = default(TEventArgs)) where TEventArgs : EventArgs
        {
            EventManager<LLEvent<TEventArgs>, TEventArgs>.Instance.Raise(key, sender, eventArg);
        }

        public static void AddListener<TKey, TEventArgs>(TKey key, EventHandler<TEventArgs> eventHandler, bool forceRegistry = false) where TEventArgs : EventArgs
        {
            EventManager<TKey, TEventArgs>.Instance.AddListener(key, eventHandler, forceRegistry);
        }

        public static void RemoveListener<TKey, TEventArgs>(TKey key, EventHandler<TEventArgs> eventHandler) where TEventArgs : EventArgs
        {
            EventManager<TKey, TEventArgs>.Instance.RemoveListener(key, eventHandler);
        }

        public static void AddListenerOnce<TKey, TEventArgs>(TKey key, EventHandler<TEventArgs> eventHandler) where TEventArgs : EventArgs
        {
            EventManager<TKey, TEventArgs>.Instance.AddListenerOnce(key, eventHandler);
        }

        public static void Raise<TKey, TEventArgs>(TKey key, object sender = null, TEventArgs eventParams = default(TEventArgs)) where TEventArgs : EventArgs
        {
            EventManager<TKey, TEventArgs>.Instance.Raise(key, sender, eventParams);
        }

        /// <summary>
        /// Does nothing if no manager instance has been created yet.
        /// </summary>
        public static void RemoveAllListeners()
        {
            if (RemoveManagersEvent != null)
                RemoveManagersEvent();
        }
    }

}
