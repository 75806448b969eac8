/*
 * The replay menu of the older game scene "Suite" (stadium mode: the replay database is the one the
 * game's replaysURL loaded when the game was entered), added after the scene's other objects: the
 * ReplayMenu with its loading, UI and screen roots and its own MoviePlayer (the replay screen), the
 * category list (VirtualizedReplayCategories on a VirtualizedList of three rows, with the dropdown
 * that reopens it) and the clip list (VirtualizedListReplay on a VirtualizedScrollableList of three
 * ListItemReplayVideo rows, the mini stadium and the POV pin prefab).
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        const int ReplayCategoryRows = 3;

        static void SuiteReplayPart()
        {
            var menuObject = MainMenuInactive("ReplayMenu");
            var menu = menuObject.AddComponent<ReplayMenu>();
            var ui = ReplayChild(menuObject, "UI");
            Set(menu, "loadingRoot", ReplayChild(menuObject, "Loading"));
            Set(menu, "uiRoot", ui);
            var screen = ReplayChild(menuObject, "ReplayScreen");
            screen.AddComponent<MeshFilter>().mesh = new Mesh();
            screen.AddComponent<MeshRenderer>();
            Set(menu, "screenRoot", screen);
            var animator = menuObject.AddComponent<Animator>();
            Set(menu, "replayUIAnimator", animator);
            Set(menu, "mainMenuMode", false);

            var player = ReplayChild(menuObject, "ReplayMoviePlayer").AddComponent<MoviePlayer>();
            Set(player, "movieAudioSources", new[] { player.gameObject.AddComponent<AudioSource>() });
            Set(player, "isLooping", false);
            KeepAudioClips(player);
            Set(menu, "replayMoviePlayer", player);

            var clips = ReplayClipList(ui, menu);
            Set(menu, "virtualizedListReplay", clips);
            Set(menu, "virtualizedReplayCategories", ReplayCategoryList(ui, clips, animator));
            menuObject.SetActive(true);
        }

        static VirtualizedReplayCategories ReplayCategoryList(GameObject ui, VirtualizedListReplay clips, Animator animator)
        {
            var go = ReplayChild(ui, "Categories");
            var categories = go.AddComponent<VirtualizedReplayCategories>();
            var list = go.AddComponent<VirtualizedList>();
            Set(list, "prevButton", VirtualizedListScrollButton(go, "Prev"));
            Set(list, "nextButton", VirtualizedListScrollButton(go, "Next"));
            Set(list, "listItemAnimatorTemplate", Child<Animator>(go, "ListItemAnimatorTemplate"));
            Set(categories, "virtualizedList", list);
            Set(categories, "virtualizedListReplay", clips);
            Set(categories, "replayUIAnimator", animator);

            var active = new Sprite { name = "CategoryActive" };
            var inactive = new Sprite { name = "CategoryInactive" };
            var rows = new VirtualizedReplayCategories.ListItem[ReplayCategoryRows];
            for (int i = 0; i < rows.Length; i++)
            {
                var row = ReplayChild(go, "Category" + i);
                row.AddComponent<VirtualizedListItemController>();
                var content = ReplayChild(row, "Content");
                var button = Child<VRButton>(content, "SelectButton");
                rows[i] = new VirtualizedReplayCategories.ListItem
                {
                    root = row,
                    contentContainer = content,
                    text = Child<Text>(content, "Text"),
                    selectButton = button,
                    buttonImage = button.gameObject.AddComponent<Image>(),
                    active = active,
                    inactive = inactive
                };
            }
            Set(categories, "listItems", rows);

            var dropdownField = typeof(VirtualizedReplayCategories).GetField("dropdown", BindingFlags.Instance | BindingFlags.NonPublic);
            var dropdown = Activator.CreateInstance(dropdownField.FieldType);
            var dropdownRoot = ReplayChild(go, "Dropdown");
            Set(dropdown, "root", dropdownRoot);
            Set(dropdown, "dropdownVrButton", Child<VRButton>(dropdownRoot, "DropdownButton"));
            Set(dropdown, "dropdownTitle", Child<Text>(dropdownRoot, "Title"));
            Set(dropdown, "dropdownShowVideos", ReplayChild(dropdownRoot, "ShowVideos"));
            Set(dropdown, "dropdownShowCategories", ReplayChild(dropdownRoot, "ShowCategories"));
            dropdownField.SetValue(categories, dropdown);
            Set(categories, "hider", ReplayChild(go, "Hider"));
            return categories;
        }

        static VirtualizedListReplay ReplayClipList(GameObject ui, ReplayMenu menu)
        {
            var go = ReplayChild(ui, "Clips");
            var clips = go.AddComponent<VirtualizedListReplay>();
            Set(clips, "replayMenu", menu);

            var miniStadium = ReplayChild(go, "MiniStadium");
            Set(clips, "miniStadiumAnimator", miniStadium.AddComponent<Animator>());
            miniStadium.AddComponent<MeshFilter>().mesh = new Mesh();
            Set(clips, "miniStadiumMesh", miniStadium.AddComponent<MeshRenderer>());
            Set(clips, "soccerField", new Texture2D(1, 1) { name = "SoccerField" });
            Set(clips, "footballField", new Texture2D(1, 1) { name = "FootballField" });
            Set(clips, "povParent", ReplayChild(miniStadium, "Pins").transform);
            var pin = EngineLoop.NewAsset("ReplayPOVPin");
            pin.AddComponent<Image>();
            pin.AddComponent<Animator>();
            Set(clips, "povButtonPrefab", pin.AddComponent<VRButton>());
            Set(clips, "povLowSprite", new Sprite { name = "PinLow" });
            Set(clips, "povMovingSprite", new Sprite { name = "PinMoving" });

            var placeholderField = typeof(VirtualizedListReplay).GetField("replayScreenPlaceholder", BindingFlags.Instance | BindingFlags.NonPublic);
            var placeholder = Activator.CreateInstance(placeholderField.FieldType);
            var placeholderRoot = ReplayChild(go, "Placeholder");
            Set(placeholder, "placeholderRoot", placeholderRoot);
            Set(placeholder, "screenArrow", ReplayChild(placeholderRoot, "ScreenArrow"));
            Set(placeholder, "replayCenterText", Child<Text>(placeholderRoot, "CenterText"));
            placeholderField.SetValue(clips, placeholder);

            // The scrollable list: three rows in a grid, stepped one entry at a time while a button is hovered.
            var list = go.AddComponent<VirtualizedScrollableList>();
            Set(list, "numberOfObjects", 3);
            Set(list, "scrollingDurationSec", 0.25f);
            Set(list, "speedCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            Set(list, "orientation", Orientation.Vertical);
            Set(list, "prevButton", ReplayScrollButton(go, "Prev"));
            Set(list, "nextButton", ReplayScrollButton(go, "Next"));
            Set(clips, "virtualizedList", list);

            var grid = ReplayChild(go, "Rows");
            grid.AddComponent<GridLayoutGroup>();
            Set(clips, "listItem", ReplayClipRow(grid));
            return clips;
        }

        static ListItemReplayVideo ReplayClipRow(GameObject grid)
        {
            var row = ReplayChild(grid, "ClipRow");
            var item = row.AddComponent<ListItemReplayVideo>();
            item.parent = grid;
            item.root = row;
            item.vrButton = Child<VRButton>(row, "PlayButton");
            item.bgButton = Child<VRButton>(row, "Background");
            item.urlImage = Child<RawImage>(row, "Thumbnail").gameObject.AddComponent<Core.URLImage>();
            item.image = Child<Image>(row, "Frame");
            item.textObject = Child<Text>(row, "Title");
            var duration = ReplayChild(row, "Duration");
            item.duration = new ListItemReplayVideo.Duration { root = duration, text = Child<Text>(duration, "Text") };
            item.borderObject = ReplayChild(row, "Border");
            item.activeState = ReplayChild(row, "Playing");
            var tag = ReplayChild(row, "Tag");
            item.videoTag = new ListItemReplayVideo.Tag
            {
                root = tag,
                text = Child<Text>(tag, "Text"),
                icon = Child<RawImage>(tag, "Icon").gameObject.AddComponent<Core.URLImage>()
            };
            return item;
        }

        /// <summary>A scroll button of the scrollable list: its root holds the VRButton whose hover steps the list.</summary>
        static ScrollButton ReplayScrollButton(GameObject parent, string name)
        {
            var root = ReplayChild(parent, name);
            var detector = root.AddComponent<HoverDetector>();
            root.AddComponent<VRButton>();
            return new ScrollButton { rootObject = root, hoverDetector = detector };
        }

        static GameObject ReplayChild(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
