/*
 * Holds a counter as a reactive property, and IncrementCountReducer raises it by one in place.
 * DelayedIncrementCount carries a delay in seconds. Its Execute method waits that long and then
 * dispatches a plain IncrementCount, so Count changes only through the reducer.
 */
using System.Collections.Generic;
using Redux;
using UnityEngine;
using System;
using Redux.Middlewares;
using UniRx;

namespace Redux.Demo
{
    public class DemoThunkState : State<DemoThunkState>
    {
        public class IncrementCount : Action
        {
        }

        private class IncrementCountReducer : Reducer<DemoThunkState, IncrementCount>
        {
            protected override State Reduce(DemoThunkState state, IncrementCount action)
            {
                state.Count.Value++;
                return state;
            }
        }

        public class DelayedIncrementCount : Action, IThunk<DemoThunkState>
        {
            private float delayTime;
            
            public DelayedIncrementCount(float delay)
            {
                delayTime = delay;
            }
            public void Execute(Store store, DemoThunkState state)
            {
                // Observable.Timer emits once after the delay and then completes. For the demo
                // button that delay is 2 seconds.
                Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(_ =>
                {
                    store.Dispatch(new IncrementCount(), state);
                });
            }
        }

        public ReactiveProperty<int> Count = new ReactiveProperty<int>(0);
        
        protected override List<IReducer<DemoThunkState>> GetReducers()
        {
            // Only IncrementCount has a reducer here. DelayedIncrementCount has none and changes
            // Count only through the IncrementCount that its Execute dispatches.
            return new List<IReducer<DemoThunkState>>()
            {
                new IncrementCountReducer()
            };
        }
    }
}
