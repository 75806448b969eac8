/*
 * Scene "Taldevik": the Scroll part. The main scene holds no scroll list of its own: each list of the
 * tabs (the medals, the programme's dates and events, the results and their categories, the tennis
 * draw, the highlight center's categories and clips, the data room's results) sits in its tab's prefab
 * in a GameObjectContext of its own, since each list fires its own RefreshScrollListSignal /
 * ClearScrollListSignal / ScrollRangeUpdatedSignal (ScrollInstaller declares them, with the scroll
 * policy factory, beside the list's installer, which binds the list's row pool and builder factory).
 * The list shows its rows through a ScrollRecycler over a ScrollRect: ScrollList builds that piece for
 * the tab prefabs, ScrollListInstaller adds the list's own installer to it, and ScrollRowPrefab makes
 * a row prefab of the size the recycler counts with.
 */
using System.Collections.Generic;
using System.Linq;
using TaldeVik.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        /// <summary>The viewport's length along a list's axis, and a row's (ScrollRowPrefab).</summary>
        public const float ScrollViewLength = 400f;
        public const float ScrollRowLength = 50f;

        static void ScrollObjects(List<MonoInstaller> installers)
        {
        }

        /// <summary>
        /// A scroll list under the parent: its GameObjectContext with ScrollInstaller, a ScrollRect
        /// (vertical, or horizontal) whose content lines its rows up from the start edge and grows with
        /// them, and a ScrollRecycler culling the rows outside a rectangle twice the viewport's length.
        /// </summary>
        public static GameObjectContext ScrollList(GameObject parent, string name, bool horizontal = false)
        {
            var across = 300f;
            var viewSize = horizontal ? new Vector2(ScrollViewLength, across) : new Vector2(across, ScrollViewLength);

            var listRect = Child<RectTransform>(parent, name);
            listRect.sizeDelta = viewSize;
            var list = listRect.gameObject;
            var context = list.AddComponent<GameObjectContext>();
            context.Installers = new MonoInstaller[] { list.AddComponent<ScrollInstaller>() };

            var scrollRect = list.AddComponent<ScrollRect>();
            scrollRect.horizontal = horizontal;
            scrollRect.vertical = !horizontal;

            var viewport = Child<RectTransform>(list, "Viewport");
            viewport.sizeDelta = viewSize;
            scrollRect.viewport = viewport;

            var content = Child<RectTransform>(viewport.gameObject, "Content");
            content.sizeDelta = horizontal ? new Vector2(0f, across) : new Vector2(across, 0f);
            content.pivot = horizontal ? new Vector2(0f, 0.5f) : new Vector2(0.5f, 1f);
            content.localPosition = horizontal ? new Vector3(-viewSize.x / 2f, 0f, 0f) : new Vector3(0f, viewSize.y / 2f, 0f);
            var fitter = content.gameObject.AddComponent<ContentSizeFitter>();
            if (horizontal)
            {
                content.gameObject.AddComponent<HorizontalLayoutGroup>();
                fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            else
            {
                content.gameObject.AddComponent<VerticalLayoutGroup>();
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            scrollRect.content = content;

            var culling = Child<RectTransform>(list, "Culling");
            culling.sizeDelta = horizontal ? new Vector2(2f * ScrollViewLength, across) : new Vector2(across, 2f * ScrollViewLength);
            var recycler = list.AddComponent<ScrollRecycler>();
            Set(recycler, "scrollRect", scrollRect);
            Set(recycler, "cullingRectTransform", culling);
            return context;
        }

        /// <summary>Adds the list's own installer (its pool and builder factory) to the list's context.</summary>
        public static T ScrollListInstaller<T>(GameObjectContext list) where T : MonoInstaller
        {
            var installer = list.gameObject.AddComponent<T>();
            list.Installers = list.Installers.Concat(new MonoInstaller[] { installer }).ToList();
            return installer;
        }

        /// <summary>A row prefab with a RectTransform a row long along the list's axis.</summary>
        public static GameObject ScrollRowPrefab(string name, bool horizontal = false)
        {
            var prefab = EngineLoop.NewAsset(name);
            var rect = prefab.AddComponent<RectTransform>();
            rect.sizeDelta = horizontal ? new Vector2(ScrollRowLength, 300f) : new Vector2(300f, ScrollRowLength);
            return prefab;
        }
    }
}
