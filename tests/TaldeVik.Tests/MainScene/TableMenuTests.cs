using System.Linq;
using Redux;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Moments;
using TaldeVik.States;
using TaldeVik.States.ScreenActions;
using TaldeVik.Tabs.Angles;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>The table menu of the current content: its tabs, their buttons and the angles tab's POV pins.</summary>
    public class TableMenuTests : MainSceneTest
    {
        static TableMenu Table
        {
            get { return Object.FindObjectOfType<TableMenu>(); }
        }

        static TableMenuUIState Ui
        {
            get { return Scene.Resolve<TableMenuUIState>(); }
        }

        static EnvironmentProvider Environment
        {
            get { return Scene.Resolve<EnvironmentProvider>(); }
        }

        static TableMenuTabButton[] Buttons
        {
            get { return Object.FindObjectsOfType<TableMenuTabButton>().Where(b => b.gameObject.activeInHierarchy).ToArray(); }
        }

        static PointerEventData Pointer
        {
            get { return new PointerEventData(EventSystem.current); }
        }

        static string[] Labels()
        {
            return Buttons.Select(b => b.text.text).ToArray();
        }

        [Fact]
        public void TheTableOpensWithTheContentsTabsAndAClickedTabBecomesTheOnlyActiveOne()
        {
            Open("stadium-1");
            Assert.True(Until(() => Ui.ActiveTab.Value == "Angles"));
            Assert.Equal(new[] { "Angles", "Highlights" }, Labels());
            Assert.NotNull(Object.FindObjectOfType<AnglesTab>());
            Assert.NotNull(Object.FindObjectOfType<MomentsTab>());

            Table.OnPointerEnter(Pointer);
            Assert.True(Ui.IsTableActive.Value);

            var angles = Buttons[0];
            var highlights = Buttons[1];
            highlights.button.OnPointerClick(Pointer);
            Assert.Equal("Highlights", Ui.ActiveTab.Value);
            Assert.Equal(new[] { false, true }, new[] { angles.button.isOn, highlights.button.isOn });

            angles.button.OnPointerClick(Pointer);
            Assert.Equal("Angles", Ui.ActiveTab.Value);
            Assert.Equal(new[] { true, false }, new[] { angles.button.isOn, highlights.button.isOn });

            Table.OnPointerExit(Pointer);
            Assert.False(Ui.IsTableActive.Value);
        }

        [Fact]
        public void PickingAPovPinOnTheAnglesTabPlaysThatPovAndClosesTheTable()
        {
            Open("stadium-1");
            Assert.True(Until(() => Object.FindObjectsOfType<AnglesTabPOV>().Length == 2));
            var pins = Object.FindObjectsOfType<AnglesTabPOV>().ToDictionary(p => p.ID);
            var activeEffect = typeof(AnglesTabPOV).GetField("activeEffect", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            System.Func<string, bool> isActive = id => ((GameObject)activeEffect.GetValue(pins[id])).activeSelf;
            Assert.Equal("s1-cam1", Environment.CurrentContentVideo.Value.VideoId);
            Assert.True(Until(() => isActive("s1-cam1")));
            Table.OnPointerEnter(Pointer);

            pins["s1-cam2"].button.onClick.Invoke();

            Assert.Equal("s1-cam2", Environment.CurrentContentVideo.Value.VideoId);
            Assert.False(Ui.IsTableActive.Value);
            Assert.True(isActive("s1-cam2"));
            Assert.False(isActive("s1-cam1"));
        }

        [Fact]
        public void ATabNameWithNoPrefabGetsNoButtonAndTheOtherTabsAreMade()
        {
            Open("stadium-2");
            Assert.True(Until(() => Ui.ActiveTab.Value == "Highlights"));
            Assert.Equal(new[] { "Highlights" }, Labels());
            Assert.Contains(Warnings, w => w.Contains("Tab 'SoccerLiveStatsTab' does not exist in Resources"));
        }

        [Fact]
        public void AnotherContentReplacesTheTabsOfThePreviousOne()
        {
            Open("stadium-1");
            Assert.True(Until(() => Labels().Length == 2 && Ui.ActiveTab.Value == "Angles"));

            Open("stadium-2");
            EngineLoop.Step();

            Assert.Equal(new[] { "Highlights" }, Labels());
            Assert.Null(Object.FindObjectOfType<AnglesTab>());
            Assert.True(Until(() => Ui.ActiveTab.Value == "Highlights"));
        }

        [Fact]
        public void GoingFullscreenClosesTheOpenTable()
        {
            Table.OnPointerEnter(Pointer);
            Assert.True(Ui.IsTableActive.Value);

            Scene.Resolve<Store>().Dispatch(new SetIsFullscreenWithTimer { IsFullscreen = true, TransitionTime = System.TimeSpan.FromSeconds(1) }, Scene.Resolve<ScreenState>());
            Assert.True(Until(() => !Ui.IsTableActive.Value));
        }
    }
}
