/*
 * IsAction filters which actions a reducer answers; ApplyReducer maps a state and action to a
 * state.
 */
namespace Redux {
	public interface IReducer<T> {
		/// <summary>
		/// Tells whether this Reducer is applicable or not for the requested IAction
		/// </summary>
		/// <param name="action">dispatched IAction</param>
		/// <returns>is IAction valid to be listened by this Reducer</returns>
		bool IsAction(IAction action);
		State ApplyReducer(State state, IAction action);
	}

	/// <summary>
	/// Typed reducer signature whose state type must derive from State of itself.
	/// </summary>
	public delegate T ActionReducer<T, TAction>(T state, TAction action) where T : State<T> where TAction : IAction;
}
