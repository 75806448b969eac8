/*
 * Contract for a unit of work given the store and a typed state.
 */
namespace Redux.Middlewares {
	public interface IThunk<T> {
        void Execute(Store store, T state);
    }
}
