using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TaldeVik.ReactiveStores
{
    public static class ReactiveStore
    {
        private static ReactiveState _state;
        private static List<IReducer> _reducers;
        private static Dispatcher _dispatcher;

        /// <summary>
        /// List of Middlewares for returning stores
        /// </summary>
        private static List<Middleware> middlewares = new List<Middleware>()
        { MiddleWares.Thunk, MiddleWares.Observer, MiddleWares.Analytics };

        public static Dispatcher Dispatch
        {
            get
            {
                if (_dispatcher == null)
                    _dispatcher = ApplyMiddleWares(middlewares);

                return _dispatcher;
            }
        }
        public static ReactiveState State
        {
            get
            {
                if (_state == null)
                    _state = new ReactiveState();

                return _state;
            }
        }

        /// <summary>
        /// Base Dispatch returns state from corresponding reducer
        /// </summary>
        private static void BaseDispatch(IAction action)
        {
            if (_reducers == null)
                _reducers = State.GetReducers();

            IEnumerable<ReactiveState> reducedStates = _reducers.Where(reducer =>
            {
                return reducer.IsAction(action) == true;
            })
            .Select(reducer =>
            {
                return _state = reducer.ApplyReducer(_state, action);
            }).ToList();

            if (!reducedStates.Any())
            {
                Debug.LogWarning("[ReactiveStore] Store dispatch failed for " + action + ". No reducer assigned");
            }
        }

        /// <summary>
        /// Applies middlewares in the order they were enqueued
        /// </summary>
        /// <param name="middlewares"></param>
        private static Dispatcher ApplyMiddleWares(List<Middleware> middlewares)
        {
            _dispatcher = new Dispatcher(BaseDispatch);

            foreach (var middleware in middlewares)
            {
                _dispatcher = middleware.Invoke().Invoke(_dispatcher, State);
            }

            return _dispatcher;
        }
    }

    /// <summary>
    /// <para> Middleware is hook that allows users to add their own logic to a store. </para>
    /// <para> In one middleware, you can combine logic of logger + crashreporter (and all the other cool things you want to do with your middleware) </para>
    /// <para> Locators are generic ways to apply middlewares. </para>
    /// <para> Why would you use it? Using our existing functions as the blueprint, you may create your own custom store with its own logic. </para>
    /// <para> What can you do with this? Easy creation of custom loggers, analytics middleware, error tracking middleware, testing middleware, plugins... </para>
    /// </summary>
    public static class MiddleWares
    {
        /// <summary>
        /// Executing if Action is IObservableAction
        /// </summary>
        public static Func<Dispatcher, ReactiveState, Dispatcher> Observer()
        {
            return (next, state) => action =>
            {
                if (action is IObservableAction)
                {
                    ((IObservableAction)action).Execute(state);
                    next(action);
                }
                else
                {
                    next(action);
                }
            };
        }

        /// <summary>
        /// Executing if Action is Thunk
        /// </summary>
        public static Func<Dispatcher, ReactiveState, Dispatcher> Thunk()
        {
            return (next, state) => action =>
            {
                if (action is IThunk)
                {
                    ((IThunk)action).Execute(state);
                }
                next(action);
            };
        }

        /// <summary>
        /// Log all dispatched actions
        /// </summary>
        public static Func<Dispatcher, ReactiveState, Dispatcher> Logger()
        {
            return (next, state) => action =>
            {
                Debug.LogFormat("[ReactiveStore] Dispatched action : {0}\n ToString:{1}", action.GetType(), action.ToString());
                next(action);
            };
        }

        public static Func<Dispatcher, ReactiveState, Dispatcher> Analytics()
        {
            return (next, state) => action =>
            {
                if (action is IAnalyticsAction)
                {
                    var analyticsAction = (IAnalyticsAction)action;

                    var analyticsData = analyticsAction.GetAnalyticsEvent(state);
                }

                next(action);
            };
        }
    }
}
