/*
 * Builds the middleware wrappers that a state's dispatcher is chained from: each takes the store
 * and the calling state and returns a function wrapping the next dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Redux.Middlewares
{
	public static class MiddlewareList<T> where T : State<T>
	{
		internal static List<Middleware<T>> GetAvailableMiddlewares(List<MiddlewareNames> names)
		{
			List<Middleware<T>> middlewares = new List<Middleware<T>>();
			
			// Order is fixed as Logger, Thunk, Observable, whatever the order or repeats in names;
			// Store.ApplyMiddleware wraps in this order, so Observable ends up outermost.
			if (names.Contains(MiddlewareNames.Logger))
			{
				middlewares.Add(Logger);
			}
			if (names.Contains(MiddlewareNames.Thunk))
            {
                middlewares.Add(Thunk);
            }
            if (names.Contains(MiddlewareNames.Observable))
            {
                middlewares.Add(Observable);
            }
			return middlewares;
		}

		internal static Func<Dispatcher, Dispatcher> Logger(Store store, T callingState) 
		{
			return next => new Dispatcher((action, state) =>
			{
				Debug.LogFormat("[Redux] Dispatched action : {0}\n ToString:{1}", action.GetType(), action.ToString());
				return next(action, state);
			});
		}

		internal static Func<Dispatcher, Dispatcher> Observable(Store store, T callingState)
		{
			IEpicState epicState = callingState as IEpicState;
			if (epicState != null)
			{
				// Runs once per state, when its dispatcher chain is first built; states without
				// epics get a pass-through.
				epicState.SetupEpics();
				return next => new Dispatcher((action, state) =>
				{
					// Reducers run before epics see the action, so epics read the updated state.
					bool result = next(action, state);
					epicState.OnAction(action);
					return result;
				});
			}

			return next => next;
		}

		internal static Func<Dispatcher, Dispatcher> Thunk(Store store, T callingState)
		{
			return next => new Dispatcher((action, state) =>
			{
				if (action as IThunk<T> != null)
				{
					IThunk<T> thunk = action as IThunk<T>;
					// The thunk runs before its action goes on to the reducers.
					thunk.Execute(store, (T)state);
				}
				return next(action, state);
			});
		}
	}
}
