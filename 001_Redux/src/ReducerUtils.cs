/*
 * Wraps a reducer delegate, or no logic at all, as an IReducer for state T and one action type.
 */
namespace Redux
{
	public static class ReducerUtils<T> where T : State<T>
	{
		public static IReducer<T> GenerateReducer<TAction>(ActionReducer<T, TAction> reducer) where TAction : IAction
		{
			return new GeneratedReducer<T, TAction>(reducer);
		}

		public static IReducer <T> GenerateEmptyReducer <TAction>() where TAction : IAction
		{
			return new EmptyReducer<T, TAction>();
		}
	}
}
