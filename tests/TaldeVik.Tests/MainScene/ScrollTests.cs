using System.Collections.Generic;
using System.Linq;
using TaldeVik.Host;
using TaldeVik.UI;
using TaldeVik.UI.Demo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace TaldeVik.Tests.MainScene
{
    /// <summary>
    /// The rules the tabs' scroll lists rest on: the scroll policy of each axis (which end the list is
    /// at, as the hover buttons show it), the row pool (rows go back on a clear and are reused on the
    /// next refresh) and the recycler (the rows kept around the view, the range it reports as the list
    /// scrolls, which the tabs page on). Each list is built as the tab prefabs hold one
    /// (SceneTable.ScrollList: ScrollInstaller, ScrollRect, ScrollRecycler in the list's own context),
    /// with the demo list's installer, row and builder (the same pool / builder classes the tabs' lists
    /// derive from), and made by the scene's container as TabFactory makes a tab.
    /// </summary>
    public class ScrollTests : MainSceneTest
    {
        class ScrollList
        {
            public GameObjectContext Context;
            public ScrollRect Rect;
            public ScrollButtonController.DirectionButton Forward;
            public ScrollButtonController.DirectionButton Back;
            public readonly List<ElementRange> Ranges = new List<ElementRange>();

            public DemoScrollElement[] Rows
            {
                get { return Rect.content.GetComponentsInChildren<DemoScrollElement>(); }
            }

            public string[] Texts
            {
                get { return Rows.Select(r => r.GetComponent<TextMeshProUGUI>().text).ToArray(); }
            }

            public void Refresh(IList<string> data)
            {
                var builder = Context.Container.Resolve<DemoListBuilder.Factory>().Create(data);
                Context.Container.Resolve<RefreshScrollListSignal>().Fire(builder);
            }
        }

        static List<string> Data(int count)
        {
            return Enumerable.Range(0, count).Select(i => "row " + i).ToList();
        }

        static ScrollButtonController.DirectionButton HoverButton(GameObject parent, string name)
        {
            var root = new GameObject(name);
            root.transform.SetParent(parent.transform, false);
            var button = new GameObject("Button");
            button.transform.SetParent(root.transform, false);
            return new ScrollButtonController.DirectionButton { root = root, button = button.AddComponent<Button>() };
        }

        /// <summary>A list showing the data (when given), with hover buttons when asked, made in the scene as a tab is.</summary>
        ScrollList Make(bool horizontal, List<string> data = null, bool buttons = false)
        {
            var prefab = EngineLoop.NewAsset("ScrollListPrefab");
            prefab.AddComponent<RectTransform>();
            var context = SceneTable.ScrollList(prefab, "List", horizontal);
            var row = SceneTable.ScrollRowPrefab("Row", horizontal);
            var element = row.AddComponent<DemoScrollElement>();
            SceneTable.Set(element, "text", row.AddComponent<TextMeshProUGUI>());
            var installer = SceneTable.ScrollListInstaller<DemoScrollInstaller>(context);
            SceneTable.Set(installer, "demoPrefab", element);
            if (data != null)
            {
                var driver = context.gameObject.AddComponent<DemoScroll>();
                SceneTable.Set(driver, "data", data);
            }
            if (buttons)
            {
                var controller = context.gameObject.AddComponent<ScrollButtonController>();
                SceneTable.Set(controller, "scrollRect", context.GetComponent<ScrollRect>());
                SceneTable.Set(controller, "upButton", HoverButton(context.gameObject, "Forward"));
                SceneTable.Set(controller, "downButton", HoverButton(context.gameObject, "Back"));
                SceneTable.Set(controller, "scrollSpeed", 400f);
            }

            var made = Scene.InstantiatePrefab(prefab).GetComponentInChildren<GameObjectContext>();
            var list = new ScrollList { Context = made, Rect = made.GetComponent<ScrollRect>() };
            if (buttons)
            {
                var controller = made.GetComponent<ScrollButtonController>();
                list.Forward = (ScrollButtonController.DirectionButton)typeof(ScrollButtonController).GetField("upButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(controller);
                list.Back = (ScrollButtonController.DirectionButton)typeof(ScrollButtonController).GetField("downButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(controller);
            }
            made.Container.Resolve<ScrollRangeUpdatedSignal>().AsObservable.Subscribe(range => list.Ranges.Add(new ElementRange { min = range.min, max = range.max }));
            EngineLoop.Step();
            return list;
        }

        static void Hover(Button button, bool inside)
        {
            var pointer = new PointerEventData(EventSystem.current);
            if (inside)
            {
                foreach (var handler in button.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(pointer);
            }
            else
            {
                foreach (var handler in button.GetComponents<IPointerExitHandler>()) handler.OnPointerExit(pointer);
            }
        }

        /// <summary>How far the list has scrolled from its first rows (0) to its last (1): left to right, top to bottom.</summary>
        static float Progress(ScrollRect rect, bool horizontal)
        {
            return horizontal ? rect.horizontalNormalizedPosition : 1f - rect.verticalNormalizedPosition;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheHoverButtonsShowOnlyTheWayTowardsRowsNotYetInView(bool horizontal)
        {
            var list = Make(horizontal, Data(12), buttons: true);
            EngineLoop.Step();
            Assert.Equal(12, list.Rows.Length);
            Assert.True(list.Forward.root.activeSelf);
            Assert.False(list.Back.root.activeSelf);

            Hover(list.Forward.button, true);
            Assert.True(Until(() => !list.Forward.root.activeSelf));
            Hover(list.Forward.button, false);
            Assert.True(list.Back.root.activeSelf);
            Assert.InRange(Progress(list.Rect, horizontal), 0.95f, 1f);

            Hover(list.Back.button, true);
            Assert.True(Until(() => !list.Back.root.activeSelf));
            Assert.True(list.Forward.root.activeSelf);
            Assert.InRange(Progress(list.Rect, horizontal), 0f, 0.05f);
        }

        [Fact]
        public void ClearedRowsGoBackToThePoolEmptiedAndTheNextRefreshReusesThem()
        {
            var list = Make(false);
            list.Refresh(new[] { "a", "b", "c", "d", "e" });
            EngineLoop.Step();
            var rows = list.Rows;
            Assert.Equal(new[] { "a", "b", "c", "d", "e" }, list.Texts);

            list.Context.Container.Resolve<ClearScrollListSignal>().Fire();
            Assert.Empty(list.Rows);
            Assert.All(rows, r => Assert.False(r.gameObject.activeSelf));
            Assert.All(rows, r => Assert.Equal(string.Empty, r.GetComponent<TextMeshProUGUI>().text));

            list.Refresh(new[] { "x", "y", "z" });
            EngineLoop.Step();
            Assert.Equal(new[] { "x", "y", "z" }, list.Texts);
            Assert.Subset(new HashSet<DemoScrollElement>(rows), new HashSet<DemoScrollElement>(list.Rows));
            Assert.All(list.Rows, r => Assert.True(r.gameObject.activeInHierarchy));
        }

        [Fact]
        public void TheRecyclerKeepsOnlyTheRowsAroundTheViewAndReportsTheirRangeAsTheListScrolls()
        {
            var list = Make(false, Data(60));
            var first = list.Ranges.First();
            Assert.Equal(0, first.min);
            Assert.Equal((int)(2 * SceneTable.ScrollViewLength / SceneTable.ScrollRowLength) - 1, first.max);

            var wheel = new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0f, -20f) };
            var most = 0;
            Assert.True(Until(() =>
            {
                list.Rect.OnScroll(wheel);
                most = Mathf.Max(most, list.Rows.Length);
                return list.Ranges.Last().max == 59;
            }));
            var last = list.Ranges.Last();
            Assert.True(last.min > 0);
            Assert.Equal(last.max - last.min + 1, list.Rows.Length);
            Assert.Equal("row " + last.min, list.Texts.First());
            Assert.Equal("row 59", list.Texts.Last());
            Assert.True(most <= first.max + 2, "rows alive at once: " + most);
        }
    }
}
