/*
 * Scene "Taldevik": the media-control parts of the screens' prefabs. The VideoUI prefab follows the
 * screen's pin (VideoUIToPin) and holds the media controls: on a tablet or phone the magic-window
 * controls (MagicWindowVideoControl), in a headset the floating ones (FloatingVideoControl, kept in
 * front of the viewer by AlignVideoControl), each driving the player through DefaultMediaControls
 * (play/pause, 15 s jumps, the timeline and the volume slider, with its mute icon). The 360 sphere's
 * back button sits in the VideoUI too; the screen trigger follows its pin (ScreenTriggerToPin).
 * The table's placeholder image (TablePlaceholderImage) shows while no content or the default one
 * is on.
 */
using System.Collections.Generic;
using System.Reflection;
using TaldeVik.Screen;
using TaldeVik.Services.VrInput;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void ToolsObjects(List<MonoInstaller> installers)
        {
            var screens = Object.FindObjectOfType<ScreenSystemInstaller>();
            var videoUI = (Transform)typeof(ScreenSystemInstaller).GetField("VideoUI", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screens);
            var trigger = (Transform)typeof(ScreenSystemInstaller).GetField("ScreenTrigger", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screens);

            videoUI.gameObject.AddComponent<VideoUIToPin>();
            var magicWindow = MediaControls(videoUI.gameObject, "MagicWindowControls");
            var magicWindowControl = magicWindow.gameObject.AddComponent<MagicWindowVideoControl>();
            Set(magicWindowControl, "controlsGroup", magicWindow.gameObject.AddComponent<CanvasGroup>());
            var toggle = Child<MagicWindowToggle>(videoUI.gameObject, "MagicWindowToggle");
            Set(toggle, "toggleButton", Child<Button>(toggle.gameObject, "Button"));
            Set(magicWindowControl, "magicWindowToggle", toggle);
            Set(magicWindowControl, "cdiToggleGroup", Child<CanvasGroup>(videoUI.gameObject, "CDIToggleGroup"));

            var floating = MediaControls(videoUI.gameObject, "FloatingControls");
            Set(floating.gameObject.AddComponent<FloatingVideoControl>(), "canvasGroup", floating.gameObject.AddComponent<CanvasGroup>());
            Set(floating.gameObject.AddComponent<AlignVideoControl>(), "depth", 3f);

            Child<Button>(videoUI.gameObject, "SphereBackButton").gameObject.AddComponent<SphereScreenBackButton>();

            var canvas = Child<RectTransform>(trigger.gameObject, "Canvas");
            canvas.sizeDelta = new Vector2(1600f, 900f);
            var toPin = trigger.gameObject.AddComponent<ScreenTriggerToPin>();
            Set(toPin, "canvasTransform", canvas);
            Set(toPin, "screenTriggerResizeDelay", 0.1f);

            var table = new GameObject("TablePlaceholder").AddComponent<TablePlaceholderImage>();
            Set(table, "placeholderImage", Child<Image>(table.gameObject, "PlaceholderImage").gameObject);
            Set(table, "Loader", Child<RectTransform>(table.gameObject, "Loader").gameObject);
        }

        /// <summary>Play/pause, back and forward buttons, a timeline and a volume slider.</summary>
        static DefaultMediaControls MediaControls(GameObject parent, string name)
        {
            var controls = Child<RectTransform>(parent, name).gameObject.AddComponent<DefaultMediaControls>();
            foreach (var button in new[] { "forward", "backward", "playPause" })
            {
                var icon = Child<Image>(controls.gameObject, button);
                Set(controls, button, icon.gameObject.AddComponent<Button>());
                Set(controls, button + "Icon", icon);
            }
            Set(controls, "playIcon", new Sprite { name = "Play" });
            Set(controls, "pauseIcon", new Sprite { name = "Pause" });
            Set(controls, "defaultIconColor", Color.white);
            Set(controls, "disabledIconColor", Color.gray);

            var timeline = Child<RectTransform>(controls.gameObject, "Timeline");
            timeline.sizeDelta = new Vector2(1000f, 8f);
            var media = timeline.gameObject.AddComponent<MediaTimeline>();
            Set(media, "currentTimeText", Child<TextMeshProUGUI>(timeline.gameObject, "CurrentTime"));
            Set(media, "durationText", Child<TextMeshProUGUI>(timeline.gameObject, "Duration"));
            Set(media, "currentTimeFill", Child<Image>(timeline.gameObject, "Fill"));
            Set(media, "currentTimeMarker", Child<Image>(timeline.gameObject, "Marker").gameObject);
            Set(media, "liveDot", new Sprite { name = "LiveDot" });
            Set(media, "nonLiveDot", new Sprite { name = "NonLiveDot" });
            var live = Child<Image>(timeline.gameObject, "LiveDot");
            Set(media, "liveDotIndicator", live.gameObject.AddComponent<Button>());

            var volume = Child<RectTransform>(controls.gameObject, "Volume");
            volume.sizeDelta = new Vector2(200f, 8f);
            var slider = volume.gameObject.AddComponent<VolumeSlider>();
            Set(slider, "currentFill", Child<Image>(volume.gameObject, "Fill"));
            Set(slider, "volumeMarker", Child<Image>(volume.gameObject, "Marker").gameObject);
            Set(slider, "maxVolume", 1f);
            var mute = Child<VolumeButtonSprite>(controls.gameObject, "VolumeIcon");
            Set(mute, "volumeIcon", mute.gameObject.AddComponent<Image>());
            Set(mute, "muteSprite", new Sprite { name = "Muted" });
            Set(mute, "unMutedSprite", new Sprite { name = "Unmuted" });
            return controls;
        }
    }
}
