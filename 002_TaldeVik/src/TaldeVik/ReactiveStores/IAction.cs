using TaldeVik.Analytics;

namespace TaldeVik.ReactiveStores
{
    /// <summary>
    /// Marker for everything the ReactiveStore dispatches.
    /// </summary>
    public interface IAction
    {
    }

    /// <summary>
    /// An action that runs its own work against the state before the reducers see it.
    /// </summary>
    public interface IThunk
    {
        void Execute(ReactiveState state);
    }

    /// <summary>
    /// An action that starts an observable work against the state, then goes on to the reducers.
    /// </summary>
    public interface IObservableAction
    {
        void Execute(ReactiveState state);
    }

    /// <summary>
    /// An action that describes itself as an analytics event.
    /// </summary>
    public interface IAnalyticsAction
    {
        AnalyticsEvent GetAnalyticsEvent(ReactiveState state);
    }
}
