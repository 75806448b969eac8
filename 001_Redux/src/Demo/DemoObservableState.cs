/*
 * Holds the ping-pong demo's shared state as two reactive properties, Text and Pinging, which the
 * reducers overwrite in place and the UI observes. A reducer is registered for each of the four
 * action types. GetPingPongEpic is the single epic, and it turns a StartPingPong into a stream of
 * Ping and Pong actions, one per second. Ping and Pong set Pinging to true and StopPingPong sets
 * it back to false. The epic reads that flag so it ignores a start while a run is already going.
 */
using System.Collections.Generic;
using Redux.Middlewares;
using UniRx;

namespace Redux.Demo
{
    public class DemoObservableState : EpicState<DemoObservableState>, IEpicState
    {
        public class StartPingPong : Action
        {
        }

        public class StartPingPongReducer : Reducer<DemoObservableState, StartPingPong>
        {
            /// <summary>
            /// Leaves the state unchanged, because the epic's filter is what reacts to this action.
            /// </summary>
            protected override State Reduce(DemoObservableState state, StartPingPong action)
            {
                return state;
            }
        }

        public class StopPingPong : Action
        {
        }

        public class StopPingPongReducer : Reducer<DemoObservableState, StopPingPong>
        {
            protected override State Reduce(DemoObservableState state, StopPingPong action)
            {
                // Clearing the flag lets the next StartPingPong pass the epic's filter again.
                state.Pinging.Value = false;
                return state;
            }
        }

        public class Pong : Action
        {
        }

        public class PongReducer : Reducer<DemoObservableState, Pong>
        {
            protected override State Reduce(DemoObservableState state, Pong action)
            {
                state.Text.Value = "Pong";
                state.Pinging.Value = true;
                return state;
            }
        }

        public class Ping : Action
        {
        }

        public class PingReducer : Reducer<DemoObservableState, Ping>
        {
            protected override State Reduce(DemoObservableState state, Ping action)
            {
                state.Text.Value = "Ping";
                state.Pinging.Value = true;
                return state;
            }
        }

        /// <summary>
        /// The initial values are an empty string and false, so a label bound to Text shows nothing
        /// until the first Ping arrives.
        /// </summary>
        public ReactiveProperty<string> Text = new ReactiveProperty<string>(string.Empty);
        public ReactiveProperty<bool> Pinging = new ReactiveProperty<bool>(false);

        protected override List<Epic<DemoObservableState>> GetEpics()
        {
            return new List<Epic<DemoObservableState>>
            {
                DemoObservableEpics.GetPingPongEpic
            };
        }

        public override void Dispose()
        {
            Text.Dispose();
            Pinging.Dispose();
            base.Dispose();
        }

        protected override List<IReducer<DemoObservableState>> GetReducers()
        {
            return new List<IReducer<DemoObservableState>>
            {
                new PongReducer(),
                new PingReducer(),
                new StartPingPongReducer(),
                new StopPingPongReducer()
            };
        }

        void IEpicState.SetupEpics()
        {
            SetupEpics();
        }

        void IEpicState.OnAction(IAction action)
        {
            OnAction(action);
        }
    }
}
