using System;
using System.Collections.Generic;
using Redux;
using Redux.Middlewares;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.Redux
{
    public class StoreTests : EngineTest
    {
        public static readonly List<string> Trace = new List<string>();

        public class Add : global::Redux.Action
        {
            public int Amount;
        }

        public class Reset : global::Redux.Action
        {
        }

        public class DelayedAdd : global::Redux.Action, IThunk<CounterState>
        {
            public void Execute(Store store, CounterState state)
            {
                Trace.Add("thunk saw " + state.Total);
            }
        }

        public class Echo : global::Redux.Action
        {
        }

        public class Nested : global::Redux.Action
        {
        }

        public class CounterState : EpicState<CounterState>, IEpicState
        {
            public int Total;
            public int Resets;

            protected override List<IReducer<CounterState>> GetReducers()
            {
                return new List<IReducer<CounterState>>
                {
                    ReducerUtils<CounterState>.GenerateReducer<Add>((s, a) => { s.Total += a.Amount; Trace.Add("reduce"); return s; }),
                    ReducerUtils<CounterState>.GenerateReducer<Reset>((s, a) => { s.Resets++; return s; }),
                    ReducerUtils<CounterState>.GenerateEmptyReducer<DelayedAdd>(),
                    ReducerUtils<CounterState>.GenerateReducer<Nested>((s, a) => { s.store.Dispatch(new Reset()); return s; }),
                };
            }

            protected override List<Epic<CounterState>> GetEpics()
            {
                return new List<Epic<CounterState>>
                {
                    (actions, store, state) => actions.Where(a => a is Echo).Select(a =>
                    {
                        Trace.Add("epic");
                        return (IAction)new Add { Amount = 10, isGlobalDispatch = ((Echo)a).isGlobalDispatch };
                    })
                };
            }

            void IEpicState.SetupEpics() { SetupEpics(); }
            void IEpicState.OnAction(IAction action) { OnAction(action); }
        }

        public class OtherState : State<OtherState>
        {
            public int Total;

            protected override List<IReducer<OtherState>> GetReducers()
            {
                return new List<IReducer<OtherState>>
                {
                    ReducerUtils<OtherState>.GenerateReducer<Add>((s, a) => { s.Total += a.Amount; return s; })
                };
            }
        }

        public class StatesInstaller : MonoInstaller
        {
            public override void InstallBindings()
            {
                Container.BindInterfacesAndSelfTo<CounterState>().AsSingle();
                Container.BindInterfacesAndSelfTo<OtherState>().AsSingle();
            }
        }

        DiContainer Build(params MiddlewareNames[] middlewares)
        {
            Trace.Clear();
            return LoadContextScene(new ScriptableObjectInstaller[] { StoreInstaller(middlewares) }, typeof(StatesInstaller));
        }

        [Fact]
        public void DispatchToAStateRunsOnlyTheReducersOfThatActionType()
        {
            var c = Build();
            var state = c.Resolve<CounterState>();
            c.Resolve<Store>().Dispatch(new Add { Amount = 2 }, state);
            Assert.Equal(2, state.Total);
            Assert.Equal(0, state.Resets);
            Assert.Equal(0, c.Resolve<OtherState>().Total);

            c.Resolve<Store>().Dispatch(new Echo(), state);
            Assert.Contains(Warnings, w => w.Contains("Store dispatch failed"));
        }

        [Fact]
        public void DispatchWithoutStateReachesEveryRegisteredStateAndWarnsWhenThereIsNone()
        {
            var c = Build();
            var store = c.Resolve<Store>();
            store.Dispatch(new Add { Amount = 3 });
            Assert.Equal(3, c.Resolve<CounterState>().Total);
            Assert.Equal(3, c.Resolve<OtherState>().Total);
            Assert.Empty(Warnings);

            var lonely = new Store(new Store.Settings { middlewares = new List<MiddlewareNames>() });
            lonely.Dispatch(new Add());
            Assert.Contains(Warnings, w => w.StartsWith("Warning") && w.Contains("No reducer assigned"));
        }

        [Fact]
        public void MiddlewaresRunInFixedOrderWhateverTheSettingsList()
        {
            var c = Build(MiddlewareNames.Observable, MiddlewareNames.Thunk, MiddlewareNames.Logger, MiddlewareNames.Thunk);
            var state = c.Resolve<CounterState>();
            Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("[Redux] Dispatched")) Trace.Add("log"); };
            Application.logMessageReceived += onLog;
            try
            {
                c.Resolve<Store>().Dispatch(new DelayedAdd(), state);
                c.Resolve<Store>().Dispatch(new Add { Amount = 1 }, state);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            Assert.Equal(new[] { "thunk saw 0", "log", "log", "reduce" }, Trace);
        }

        [Fact]
        public void EpicOutputGoesBackToItsStateOrToAllStatesWhenGlobal()
        {
            var c = Build(MiddlewareNames.Observable);
            var store = c.Resolve<Store>();
            var state = c.Resolve<CounterState>();
            var other = c.Resolve<OtherState>();

            store.Dispatch(new Echo(), state);
            Assert.Equal(0, state.Total);
            EngineLoop.Step();
            Assert.Equal(10, state.Total);
            Assert.Equal(0, other.Total);

            store.Dispatch(new Echo { isGlobalDispatch = true }, state);
            EngineLoop.Step();
            Assert.Equal(20, state.Total);
            Assert.Equal(10, other.Total);
        }

        [Fact]
        public void DispatchingFromInsideAReducerThrows()
        {
            var c = Build();
            var state = c.Resolve<CounterState>();
            Assert.Throws<ReduxException>(() => c.Resolve<Store>().Dispatch(new Nested(), state));
            // The failed dispatch leaves the store free for the next one.
            c.Resolve<Store>().Dispatch(new Add { Amount = 1 }, state);
            Assert.Equal(1, state.Total);
        }
    }
}
