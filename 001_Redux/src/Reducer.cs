/*
 * Typed reducer base: IsAction picks reducers by action type, then ApplyReducer casts and calls
 * Reduce; GeneratedReducer forwards to a delegate and EmptyReducer returns the state untouched.
 */
namespace Redux
{
	public abstract class Reducer<TState, TAction> : IReducer<TState>
		where TState : State<TState>
		where TAction : IAction
	{
		protected abstract State Reduce(TState state, TAction action);

		public State ApplyReducer(State state, IAction action)
		{
			// Both casts throw InvalidCastException unless IsAction was checked first and the
			// state is a TState.
			return Reduce((TState)state, (TAction)action);
		}
		public bool IsAction(IAction action)
		{
			return action is TAction;
		}
	}

	internal class GeneratedReducer<TState, TAction>
		: Reducer<TState, TAction>
		where TState : State<TState>
		where TAction : IAction
	{

		ActionReducer<TState, TAction> reducer;
		public GeneratedReducer(ActionReducer<TState, TAction> red)
		{
			reducer = red;
		}

		protected override State Reduce(TState state, TAction action)
		{
			return reducer(state, action);
		}
	}

	internal class EmptyReducer<TState, TAction> : Reducer<TState, TAction> where TState : State<TState> where TAction : IAction
	{
		protected override State Reduce(TState state, TAction action)
		{
			// Still matches TAction, so dispatch counts the action as handled.
			return state;
		}
	}
}
