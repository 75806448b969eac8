/*
 * Contract for turning one observable stream into another, possibly of a different element type.
 */
using System;

namespace UniRx {
	public interface IObservableTransformer<in TUpStream, out TDownStream> {
		IObservable<TDownStream> Transform(IObservable<TUpStream> upstream);
	}

}
