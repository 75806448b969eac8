/*
 * States register with the injected store on Initialize and leave it on Dispose; a dispatch runs
 * through a middleware chain built on first use, ending in BaseDispatch, which applies every
 * reducer whose action type matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace Redux
{
    public abstract class State : IInitializable, System.IDisposable
    {

        [Inject]
        protected Store store;

        public virtual void Initialize()
        {
            store.AddState(this);
        }

        public virtual void Dispose()
        {
            store.RemoveState(this);
        }

        internal virtual bool Dispatch(IAction action)
        {
            return true;
        }
    }

    public abstract class State<T> : State where T : State<T>
    {
        List<IReducer<T>> _reducers;
        List<IReducer<T>> Reducers
        {
            get
            {
                if (_reducers == null)
                {
                    // GetReducers is called at most once, on first use, and the list is cached.
                    _reducers = GetReducers();
                }
                return _reducers;
            }
        }

        Dispatcher _dispatcher;

        protected abstract List<IReducer<T>> GetReducers();

        internal override bool Dispatch(IAction action)
        {
            if (_dispatcher == null)
            {
                // Built lazily on the first dispatch, which is also when an epic state's
                // SetupEpics runs.
                _dispatcher = store.ApplyMiddleware<T>(BaseDispatch, (T)this);
            }
            return _dispatcher(action, this);
        }

        private bool BaseDispatch(IAction action, State state)
        {
            CheckDispatch();

            store.IsDispatching = true;
            bool atLeastOne = false;
            try
            {
            // Count enumerates the query, which is what runs ApplyReducer on each matching
            // reducer; the returned State is not used, so reducers must change this instance.
            if (Reducers
            .Where(reducer => reducer.IsAction(action))
            .Select(reducer => reducer.ApplyReducer(this, action)).Count() > 0)
            {
                atLeastOne = true;
            }
            }
            finally
            {
                store.IsDispatching = false;
            }
            return atLeastOne;
        }

        private void CheckDispatch()
        {
            if (store.IsDispatching)
            {
                // The flag lives on the store, so dispatching to any state from inside a reducer
                // throws.
                throw new ReduxException("[Redux] You should not dispatch from within a reducer");
            }
        }
    }
}
