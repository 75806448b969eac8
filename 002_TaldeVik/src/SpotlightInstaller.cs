/*
 * Binds the spotlight's MVI parts as single instances: the view model that turns intents into
 * state, the games filter, the intent-to-processor transformer and the state processor.
 */
using TaldeVik.Discovery;
using TaldeVik.MVI;
using UniRx;
using Zenject;

public class SpotlightInstaller : MonoInstaller<SpotlightInstaller>
{
    public override void InstallBindings()
    {
        // SpotlightViewModel is also exposed as IDisposable.
        Container.Bind<System.IDisposable>().To<SpotlightViewModel>().AsSingle();
        // VM for state mutations.
        Container.Bind<IViewModel<SpotlightIntents, SpotlightState>>()
        .To<SpotlightViewModel>()
        .FromNew() // instantiate a new instance for use in 'state' pattern
        .AsSingle();


        Container.Bind<ISpotliteFilter>().To<GamesSpotlightFilter>().AsSingle();

        Container.Bind<IObservableTransformer<SpotlightIntents, SpotlightState>>()
        .To<SpotlightIntentToProcessor>()
        .FromNew()
        .AsSingle();

        Container.Bind<SpotlightState.SpotlightProcessor>().AsSingle();
    }
}
