using System;
using Redux;
using Redux.Demo;
using Redux.Middlewares;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.Redux
{
    public class DemoTests : EngineTest
    {
        static Text AddText<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.AddComponent<T>();
            return go.GetComponent<Text>();
        }

        static Button AddButton<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.AddComponent<T>();
            return go.GetComponent<Button>();
        }

        [Theory]
        [InlineData(typeof(DemoThunkInstaller))]
        [InlineData(typeof(ReduxDemoInstaller))]
        public void ThunkDemoCountsAClickTwoSecondsLater(Type installer)
        {
            Text label = null;
            Button button = null;
            LoadScene("ThunkDemo", () =>
            {
                var context = new GameObject("SceneContext").AddComponent<SceneContext>();
                context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { StoreInstaller(MiddlewareNames.Thunk) };
                context.Installers = new[] { (MonoInstaller)context.gameObject.AddComponent(installer) };
                label = AddText<DelayedText>("Count");
                button = AddButton<DelayedButton>("Delayed +1");
            });
            Assert.Equal("0", label.text);

            button.OnPointerClick(new PointerEventData(null));
            EngineLoop.Run(1.9f);
            Assert.Equal("0", label.text);
            EngineLoop.Run(0.2f);
            Assert.Equal("1", label.text);
        }

        [Fact]
        public void PingPongDemoAlternatesEverySecondUntilStopped()
        {
            Text label = null;
            Button stop = null;
            SceneContext context = null;
            LoadScene("PingPongDemo", () =>
            {
                context = new GameObject("SceneContext").AddComponent<SceneContext>();
                context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { StoreInstaller(MiddlewareNames.Observable) };
                context.Installers = new MonoInstaller[] { context.gameObject.AddComponent<ReduxDemoObservableInstaller>() };
                label = AddText<DemoObservableText>("PingPong");
                stop = AddButton<DemoObservableStopButton>("Stop");
            });
            var state = context.Container.Resolve<DemoObservableState>();
            var store = context.Container.Resolve<Store>();
            Assert.Equal("", label.text);

            store.Dispatch(new DemoObservableState.StartPingPong(), state);
            // A second start before the first tick is ignored as well: one interval runs.
            store.Dispatch(new DemoObservableState.StartPingPong(), state);
            EngineLoop.Run(1.1f);
            Assert.Equal("Ping", label.text);
            Assert.True(state.Pinging.Value);
            store.Dispatch(new DemoObservableState.StartPingPong(), state);
            EngineLoop.Run(1f);
            Assert.Equal("Pong", label.text);
            EngineLoop.Run(1f);
            Assert.Equal("Ping", label.text);

            stop.OnPointerClick(new PointerEventData(null));
            Assert.False(state.Pinging.Value);
            EngineLoop.Run(3f);
            Assert.Equal("Ping", label.text);
        }
    }
}
