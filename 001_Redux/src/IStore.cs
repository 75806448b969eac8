/*
 * Declares the store's two public dispatch entry points and the internal dispatcher signature that
 * middleware wraps.
 */
using System;

namespace Redux {
	public interface IStore {
		/// <summary>
		/// Basic Dispatcher requiring only the initiation Action
		/// </summary>
		/// <param name="action">The action performed</param>
		void Dispatch(IAction action);
		
		/// <summary>
		/// Advanced Dispatcher, also receiving the State the Action is intended for.
		/// </summary>
		/// <param name="action">The action performed</param> <param name="state">The intended state the Action will reduce</param>
		void Dispatch(IAction action, State state);
	}

	/// <summary>
	/// Unlike the public Dispatch overloads, this returns a bool and always takes a target state.
	/// </summary>
	internal delegate bool Dispatcher(IAction action, State state);
}
