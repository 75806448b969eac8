/*
 * Declares the epic delegate, which turns the store's action stream, together with the store and
 * its typed state, into a stream of new actions, and the hooks a state uses to set up epics and
 * receive single actions.
 */
using System;

namespace Redux.Middlewares {
	/// <summary>
	/// Middleware for Redux that allows works with Reactive Extensions to listen to actions from the store and create actions to the store.
	/// </summary>
	/// <typeparam name="TState">State that this middleware is going to read</typeparam>
	/// <param name="actions">All actions from the store</param>
	/// <param name="state">State in the store</param>
	/// <returns>
	/// Observable of actions to be emmited, most probably a result of converting the received actions into actions through 'Select' and
	/// filter operator from R.Extensions
	/// </returns>
	public delegate IObservable<IAction> Epic<TState>(IObservable<IAction> actions, Store store, TState state) where TState : State<TState>;

	/// <summary>
	/// A state implementing this both prepares its epics and is handed actions one at a time
	/// through OnAction.
	/// </summary>
	public interface IEpicState {
		void SetupEpics();
		void OnAction(IAction action);
	}
}
