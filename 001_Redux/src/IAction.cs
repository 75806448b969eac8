/*
 * Defines what every dispatched action exposes: a read-only global-dispatch flag.
 */
namespace Redux {
    public interface IAction {
        bool IsGlobalDispatch { get; }
    }
}
