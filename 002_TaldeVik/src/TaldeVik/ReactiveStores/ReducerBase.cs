using Zenject;

namespace TaldeVik.ReactiveStores
{
    public abstract class ReducerBase<TAction> : IReducer
    {
        protected abstract ReactiveState Reduce(ReactiveState state, TAction action);

        /// <summary>
        /// Applies reducers only when (action is of the same reducer type)
        /// </summary>
        public ReactiveState ApplyReducer(ReactiveState state, IAction action)
        {
            return Reduce(state, (TAction)action);
        }

        public bool IsAction(IAction action)
        {
            return action is TAction;
        }
    }
}
