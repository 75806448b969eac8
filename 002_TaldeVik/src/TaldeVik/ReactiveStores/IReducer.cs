namespace TaldeVik.ReactiveStores
{
    public interface IReducer
    {
        /// <summary>
        /// Tells whether this reducer answers the dispatched action.
        /// </summary>
        bool IsAction(IAction action);

        ReactiveState ApplyReducer(ReactiveState state, IAction action);
    }
}
