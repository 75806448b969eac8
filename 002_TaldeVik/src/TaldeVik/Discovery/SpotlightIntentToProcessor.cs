/*
 * Hands each spotlight intent to the SpotlightProcessor with the state reached so far, and gives
 * the states it works out, in order.
 */
using System;
using UniRx;
using Zenject;

namespace TaldeVik.Discovery
{
    public class SpotlightIntentToProcessor : IObservableTransformer<SpotlightIntents, SpotlightState>
    {
        [Inject]
        private SpotlightState.SpotlightProcessor processor;

        public IObservable<SpotlightState> Transform(IObservable<SpotlightIntents> upstream)
        {
            return Observable.Defer(() =>
            {
                var current = SpotlightState.Initial;

                return upstream
                    .SelectMany(intent => processor.Process(intent, current))
                    .Do(state => current = state);
            });
        }
    }
}
