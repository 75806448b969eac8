/*
 * Builds the epic that answers each StartPingPong with a one-second interval, unless Pinging is
 * already true. The interval runs until a StopPingPong arrives, and each tick becomes a Ping or a
 * Pong in turn.
 */
using System;
using UniRx;

namespace Redux.Demo
{
    public static class DemoObservableEpics
    {
        public static IObservable<IAction> GetPingPongEpic(
            IObservable<IAction> actions, Store store, DemoObservableState state)
        {
            // This flag is captured once and shared by every run of this epic, so a run stopped
            // right after a Ping resumes with a Pong.
            var pong = false;
            var running = false;

            return actions.Where(action =>
                {
                    if (action is DemoObservableState.StopPingPong)
                    {
                        running = false;
                    }
                    if (action is DemoObservableState.StartPingPong && !state.Pinging.Value && !running)
                    {
                        running = true;
                        return true;
                    }
                    return false;
                })
                .SelectMany(action => Observable.Interval(TimeSpan.FromSeconds(1d))
                    .TakeUntil(actions.Where(ac => ac is DemoObservableState.StopPingPong)), (action, _) => action)
                .Select(action =>
                {
                    pong = !pong;
                    if (pong)
                    {
                        return new DemoObservableState.Ping() as IAction;
                    }
                    else
                    {
                        return new DemoObservableState.Pong() as IAction;
                    }
                });
        }
    }
}
