using System;

namespace TaldeVik.ReactiveStores
{
    /// <summary>
    /// Hands an action on (to the next middleware, and last to the reducers).
    /// </summary>
    public delegate void Dispatcher(IAction action);

    /// <summary>
    /// Gives the wrapper that, from the next dispatcher and the state, makes a dispatcher.
    /// </summary>
    public delegate Func<Dispatcher, ReactiveState, Dispatcher> Middleware();
}
