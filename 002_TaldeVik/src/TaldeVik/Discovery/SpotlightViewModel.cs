/*
 * The spotlight's view model: the intents a view hands it go through the transformer, and the
 * states that come out are published in State for the views to read.
 */
using System;
using TaldeVik.MVI;
using UniRx;
using Zenject;

namespace TaldeVik.Discovery
{
    public class SpotlightViewModel : IViewModel<SpotlightIntents, SpotlightState>, IDisposable
    {
        [Inject]
        private IObservableTransformer<SpotlightIntents, SpotlightState> intentToState;

        private readonly ReactiveProperty<SpotlightState> state = new ReactiveProperty<SpotlightState>(SpotlightState.Initial);
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public IReadOnlyReactiveProperty<SpotlightState> State => state;

        public IDisposable ProcessIntents(IObservable<SpotlightIntents> intents)
        {
            var subscription = intentToState
                .Transform(intents)
                .Subscribe(newState => state.Value = newState);

            disposables.Add(subscription);
            return subscription;
        }

        public void Dispose()
        {
            disposables.Dispose();
        }
    }
}
