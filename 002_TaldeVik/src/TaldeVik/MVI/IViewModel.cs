/*
 * A view model of the model-view-intent pattern: the view hands it a stream of intents and reads
 * the state it publishes.
 */
using System;
using UniRx;

namespace TaldeVik.MVI
{
    public interface IViewModel<TIntent, TState> where TIntent : IIntent
    {
        IReadOnlyReactiveProperty<TState> State { get; }

        IDisposable ProcessIntents(IObservable<TIntent> intents);
    }
}
