/*
 * Names middleware kinds; a middleware, given store and state, wraps a dispatcher.
 */
using System;

namespace Redux.Middlewares {
	public enum MiddlewareNames {
		Logger,
		Thunk,
		Observable
	}

	internal delegate Func<Dispatcher, Dispatcher> Middleware<T>(Store store, T state) where T : State<T>;
}
