/*
 * Holds the registered states and routes actions to all of them or to one, building each state's
 * dispatcher by wrapping its base dispatch in the middlewares named in the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Redux.Middlewares;

namespace Redux
{
    public class Store
    {

        [Serializable]
        public class Settings
        {
            public List<MiddlewareNames> middlewares;
        }

        Settings settings;
        internal bool IsDispatching = false;

        public List<State> states = new List<State>();

        public Store (Settings _settings)
        {
            settings = _settings;
        }

        public void AddState(State state)
        {
            if (!states.Contains(state))
            {
                states.Add(state);
            }
        }

        public void RemoveState(State state)
        {
            states.Remove(state);
        }

        public void Dispatch(IAction action)
        {

            // Count enumerates the Select, so every state's Dispatch runs; it counts states rather
            // than results, so the warning appears only when no state is registered.
            if (states.Select(state => state.Dispatch(action)).Count() < 1)
            {
                ShowWarning(action);
            }
        }

        public void Dispatch(IAction action, State state)
        {
            if (!state.Dispatch(action))
            {
                ShowWarning(action);
            }
        }

        private void ShowWarning(IAction action)
        {
            Debug.LogWarning("[Redux] Store dispatch failed for " + action + ". No reducer assigned");
        }

        internal Dispatcher ApplyMiddleware<T> (Dispatcher baseDispatcher, T state) where T : State<T>
        {
            List<Middleware<T>> middlewares = MiddlewareList<T>.GetAvailableMiddlewares(settings.middlewares);

            Dispatcher dispatcher = baseDispatcher;
            foreach (var mw in middlewares)
            {
                // Each middleware wraps the previous dispatcher: with all three, a call enters
                // Observable, then Thunk, then Logger, then BaseDispatch, and Observable forwards
                // to epics last.
                dispatcher = mw(this, state)(dispatcher);
            }

            return dispatcher;
        }
    }
}
