/*
 * Expands each SetIsFullscreenWithTimer request into a timed sequence of state actions.
 */
using System;
using TaldeVik.States.ScreenActions;
using Redux;
using UniRx;

namespace TaldeVik.States
{
    public static class ScreenStateEpics
    {
        /// <summary>
        /// Emits SetIsTransitioning(true), then SetFullScreen with the requested value, then
        /// SetIsTransitioning(false) after TransitionTime. The closing action is dropped if a newer
        /// request arrives first. For example, with requests 0.3 s apart and 1 s timers,
        /// IsTransitioning turns false 1.3 s after the first request.
        /// </summary>
        public static IObservable<IAction> SetFullScreenEpic(IObservable<IAction> actions, Store store, ScreenState state)
        {
            return actions.Where( action => action is SetIsFullscreenWithTimer )
                .Select( action => action as SetIsFullscreenWithTimer )
                .SelectMany(action => Observable.Concat<IAction>(
                    Observable.Return(new SetIsTransitioning
                    {
                        IsTransitioning = true
                    }),
                    Observable.Return(new SetFullScreen {IsFullscreen = action.IsFullscreen}),
                        Observable.Timer(action.TransitionTime).TakeUntil(actions.Where(ac => ac is SetIsFullscreenWithTimer)).Take(1).Select(_ =>
                    {
                        return new SetIsTransitioning
                        {
                            IsTransitioning = false
                        };
                    })));
        }
    }
}
