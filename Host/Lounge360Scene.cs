/*
 * Scene "Lounge360" of the older version, which Launch360Lounge (the lobby's VOD menu) loads once
 * ReplayDataManager holds the 360 videos of the main menu's replays360URL: its SceneContext runs
 * the Video360Installer (the AVPro MediaPlayer and the Video360Controller, each from its prefab:
 * the sphere screens, the camera root and the back button), the Video360Launcher that moves the
 * headset into the sphere while a video plays, and the Virtualized360VidList, a page of eight
 * video slots on a VirtualizedList with its scroll buttons and page counter.
 */
using System;
using System.Reflection;
using RenderHeads.Media.AVProVideo;
using TaldeVik.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    public static partial class SceneTable
    {
        public const string Lounge360SceneName = "Lounge360";

        /// <summary>Video slots on one page of the lounge's list.</summary>
        const int Lounge360Slots = 8;

        static void Lounge360Scene()
        {
            var context = SceneContext();
            var installer = new GameObject("Video360Installer").AddComponent<Video360Installer>();
            Set(installer, "mediaPlayer", EngineLoop.NewAsset("Video360MediaPlayer").AddComponent<MediaPlayer>());
            Set(installer, "controllerPrefab", Video360ControllerPrefab().gameObject);

            var launcher = new GameObject("Video360Launcher").AddComponent<Video360Launcher>();

            var listObject = MainMenuInactive("Virtualized360VidList");
            var vidList = listObject.AddComponent<Virtualized360VidList>();
            Set(vidList, "launcher", launcher);

            var virtualizedList = listObject.AddComponent<VirtualizedList>();
            Set(virtualizedList, "prevButton", VirtualizedListScrollButton(listObject, "Prev"));
            Set(virtualizedList, "nextButton", VirtualizedListScrollButton(listObject, "Next"));
            // The list item's clips: the first phase of a scroll calls itemReady (the slot may be refilled), the second scrollFinished.
            var itemAnimator = Child<Animator>(listObject, "ListItemAnimatorTemplate");
            itemAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
            foreach (var trigger in new[] { "scrollNext", "scrollPrev" }) itemAnimator.runtimeAnimatorController.AddTriggerEvents(trigger, "itemReady");
            foreach (var trigger in new[] { "scrollNextP2", "scrollPrevP2" }) itemAnimator.runtimeAnimatorController.AddTriggerEvents(trigger, "scrollFinished");
            Set(virtualizedList, "listItemAnimatorTemplate", itemAnimator);
            Set(vidList, "virtualizedList", virtualizedList);

            var itemType = typeof(Virtualized360VidList).GetNestedType("ListItem", BindingFlags.NonPublic);
            var items = Array.CreateInstance(itemType, Lounge360Slots);
            for (int i = 0; i < Lounge360Slots; i++)
            {
                var slot = new GameObject("Slot" + i);
                slot.transform.SetParent(listObject.transform, false);
                slot.AddComponent<VirtualizedListItemController>();
                var content = new GameObject("Content");
                content.transform.SetParent(slot.transform, false);
                var item = Activator.CreateInstance(itemType);
                Set(item, "animRoot", slot);
                Set(item, "contentContainer", content);
                Set(item, "timeLeftLabel", Child<Text>(content, "TimeLeft"));
                Set(item, "thumbnailButton", Child<Button>(content, "ThumbnailButton"));
                Set(item, "button", Child<Button>(content, "PlayButton"));
                Set(item, "description", Child<Text>(content, "Description"));
                var thumbnail = Child<RawImage>(content, "Thumbnail");
                Set(item, "thumbnail", thumbnail.gameObject.AddComponent<Core.URLImage>());
                items.SetValue(item, i);
            }
            Set(vidList, "listItems", items);

            var counterBar = Child<RectTransform>(listObject, "PageCounters");
            counterBar.sizeDelta = new Vector2(200f, 10f);
            var pageCounter = counterBar.gameObject.AddComponent<PageCounterIndicator>();
            var counterTemplate = Child<Image>(counterBar.gameObject, "PageCounter");
            counterTemplate.gameObject.AddComponent<Animator>();
            Set(pageCounter, "pageCounterTemplate", counterTemplate);
            Set(vidList, "pageCounter", pageCounter);
            listObject.SetActive(true);

            context.Installers = new MonoInstaller[] { installer };
        }

        /// <summary>The controller's prefab: the sphere screens fed by the player, the camera root and the back button.</summary>
        static Video360Controller Video360ControllerPrefab()
        {
            var prefab = EngineLoop.NewAsset("Video360Controller");
            var controller = prefab.AddComponent<Video360Controller>();
            var visual = new GameObject("Visual");
            visual.transform.SetParent(prefab.transform, false);
            Set(controller, "visualRoot", visual);
            Set(controller, "cameraRoot", new GameObject("CameraRoot").transform.Also(t => t.SetParent(prefab.transform, false)));
            var screen360 = new GameObject("Screen360");
            screen360.transform.SetParent(visual.transform, false);
            screen360.AddComponent<MeshFilter>();
            var sphere = screen360.AddComponent<MeshRenderer>();
            var applyToMesh = screen360.AddComponent<ApplyToMesh>();
            applyToMesh.MeshRenderer = sphere;
            Set(controller, "applyToMesh", applyToMesh);
            Set(controller, "screen360", screen360);
            Set(controller, "screen180", new GameObject("Screen180").Also(o => o.transform.SetParent(visual.transform, false)));
            var back = Child<Button>(visual, "BackButton");
            back.gameObject.SetActive(false);
            Set(controller, "backButton", back);
            Set(controller, "uiDistance", 2f);
            Set(controller, "uiAngleDegrees", 30f);
            return controller;
        }

        /// <summary>A scroll button of the older VirtualizedList (its private ScrollButton struct).</summary>
        static object VirtualizedListScrollButton(GameObject parent, string name)
        {
            var button = Activator.CreateInstance(typeof(VirtualizedList).GetNestedType("ScrollButton", BindingFlags.NonPublic));
            var root = new GameObject(name);
            root.transform.SetParent(parent.transform, false);
            Set(button, "rootObject", root);
            Set(button, "vrButton", Child<Button>(root, "Button"));
            return button;
        }

        static Transform Also(this Transform transform, Action<Transform> action)
        {
            action(transform);
            return transform;
        }
    }
}
