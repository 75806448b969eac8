/*
 * Scene "Taldevik": the environment part (its installers, objects and prefabs), as the scene file holds them.
 * The EnvironmentBuilder loads the default environment (the settings' "default-venue") at start and,
 * for each content video the EnvironmentProvider opens, fades the sphere in, shows the screen for the
 * video's projection (ScreenProvider: "180" and "2dScreen" on the DynamicScreen, "360" on the
 * SphereScreen) and plays the video on the one AVPro MediaPlayer, then builds the venue, the seating
 * and the UI rig from the video's asset bundles and fades out. The systems' installers sit on their
 * objects (screens, venue, seating, POV pins, UI rigs, fullscreen). The screens' VideoUI prefab holds
 * the video controls (fullscreen and gyro-lock toggles, audio tracks, buffering notice, content-panel
 * buttons); the device back button and the centre error dialog (where the environment watchdog's
 * notices show) sit in the scene. What the asset bundles of the backend's data hold (venues, the
 * seating furniture) and the UI rigs that UiProvider loads by path ("Suite_Rigs/{sport}_{type}") are
 * registered as assets here.
 */
using System;
using System.Collections.Generic;
using RenderHeads.Media.AVProVideo;
using TaldeVik.Core;
using TaldeVik.Environment;
using TaldeVik.Fullscreen;
using TaldeVik.Multiplayer;
using TaldeVik.Notifications;
using TaldeVik.POVNavigation;
using TaldeVik.Screen;
using TaldeVik.Seating;
using TaldeVik.UI;
using TaldeVik.Venue;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    using MediaPlayer = RenderHeads.Media.AVProVideo.MediaPlayer;

    public static partial class SceneTable
    {
        static void EnvironmentObjects(List<MonoInstaller> installers)
        {
            RegisterEnvironmentAssets();

            var environment = new GameObject("Environment");
            var builder = environment.AddComponent<EnvironmentBuilder>();
            Set(builder, "initialLoadingObjects", Child<Transform>(environment, "InitialLoading").gameObject);
            var fadeSphere = Child<FadeSphereController>(environment, "FadeSphere");
            Set(fadeSphere, "sphereRenderer", fadeSphere.gameObject.AddComponent<MeshRenderer>());
            Set(builder, "fadeSphere", fadeSphere);

            var screens = new GameObject("Screens");
            var screenInstaller = screens.AddComponent<ScreenSystemInstaller>();
            Set(screenInstaller, "screenProvider", screens.AddComponent<ScreenProvider>());
            Set(screenInstaller, "stadiumScreen", StadiumScreenPrefab());
            Set(screenInstaller, "theaterScreen", ScreenPrefab<TheaterScreen>("TheaterScreen"));
            Set(screenInstaller, "mosaicScreen", ScreenPrefab<MosaicScreen>("MosaicScreen"));
            Set(screenInstaller, "sphereScreen", SphereScreenPrefab());
            Set(screenInstaller, "dynamicScreen", DynamicScreenPrefab());
            Set(screenInstaller, "MediaPlayerPrefab", EngineLoop.NewAsset("MediaPlayer").AddComponent<MediaPlayer>());
            Set(screenInstaller, "ScreenTrigger", EngineLoop.NewAsset("ScreenTrigger").transform);
            Set(screenInstaller, "VideoUI", VideoUIPrefab().transform);
            installers.Add(screenInstaller);

            var venues = new GameObject("Venues");
            var venueInstaller = venues.AddComponent<VenueSystemInstaller>();
            Set(venueInstaller, "venueProvider", venues.AddComponent<VenueProvider>());
            installers.Add(venueInstaller);

            var seating = new GameObject("Seating");
            var seatingInstaller = seating.AddComponent<SeatingSystemInstaller>();
            Set(seatingInstaller, "seatingArrangement", SeatingArrangement(seating));
            Set(seatingInstaller, "seatingProvider", seating.AddComponent<SeatingProvider>());
            installers.Add(seatingInstaller);

            var povs = new GameObject("PovPins");
            var povInstaller = povs.AddComponent<PovSystemInstaller>();
            Set(povInstaller, "povButtonPrefab", PovButtonPrefab());
            Set(povInstaller, "povPinDecorator", povs.AddComponent<PovPinDecorator>());
            installers.Add(povInstaller);

            var rigs = new GameObject("UiRigs");
            var uiInstaller = rigs.AddComponent<UiSystemInstaller>();
            Set(uiInstaller, "uiProvider", rigs.AddComponent<UiProvider>());
            installers.Add(uiInstaller);

            var fullscreen = new GameObject("Fullscreen");
            var fullscreenInstaller = fullscreen.AddComponent<FullscreenInstaller>();
            Set(fullscreenInstaller, "fullscreenUiPrefab", FullscreenUIPrefab());
            installers.Add(fullscreenInstaller);

            new GameObject("DeviceBackButton").AddComponent<DeviceBackButton>();

            var errorDialog = NotificationView(new GameObject("CenterErrorDialog"));
            errorDialog.gameObject.AddComponent<NotificationViewBroadcaster>()._type = NotificationViewType.CenterErrorDialogBox;
        }

        /// <summary>What the backend's asset bundles hold (found by the asset's name) and the UI rigs loaded by path.</summary>
        static void RegisterEnvironmentAssets()
        {
            foreach (var venue in new[] { "lounge-venue", "stadium-venue", "stadium-window", "theater-venue" })
            {
                var prefab = EngineLoop.NewAsset(venue);
                prefab.AddComponent<MeshRenderer>();
                EngineLoop.Assets[venue] = prefab;
            }
            var furniture = ScriptableObject.CreateInstance<SuiteFurniture>();
            furniture.name = "stadium-seating";
            Set(furniture, "singleSeat", EngineLoop.NewAsset("SingleSeat"));
            Set(furniture, "doubleSeat", EngineLoop.NewAsset("DoubleSeat"));
            EngineLoop.Assets["stadium-seating"] = furniture;
            foreach (var rig in new[] { "Suite_Rigs/soccer_venue", "Suite_Rigs/nhl-hockey_venue" })
            {
                var prefab = EngineLoop.NewAsset(rig.Substring("Suite_Rigs/".Length));
                prefab.AddComponent<POVStadiumView>().uiPins = new POVStadiumView.UIPin[0];
                EngineLoop.Assets[rig] = prefab;
            }
        }

        static T ScreenPrefab<T>(string name) where T : Component
        {
            var prefab = EngineLoop.NewAsset(name);
            prefab.AddComponent<MeshRenderer>();
            Set(prefab.AddComponent<ApplyToMesh>(), "_mesh", prefab.GetComponent<MeshRenderer>());
            return prefab.AddComponent<T>();
        }

        static StadiumScreen StadiumScreenPrefab()
        {
            var screen = ScreenPrefab<StadiumScreen>("StadiumScreen");
            var root = Child<Transform>(screen.gameObject, "ScreenRoot");
            var morpher = root.gameObject.AddComponent<ScreenMorpher>();
            Set(morpher, "screenRoot", root);
            Set(morpher, "meshFilter", root.gameObject.AddComponent<MeshFilter>());
            Set(screen, "screenMorpher", morpher);
            Set(screen, "screenRoot", root.gameObject);
            return screen;
        }

        static SphereScreen SphereScreenPrefab()
        {
            var screen = ScreenPrefab<SphereScreen>("SphereScreen");
            Set(screen, "screenRoot", Child<MeshRenderer>(screen.gameObject, "Sphere").gameObject);
            Set(screen, "ScreenTriggerPin", Child<Transform>(screen.gameObject, "ScreenTriggerPin"));
            Set(screen, "VideoUIPin", Child<Transform>(screen.gameObject, "VideoUIPin"));
            return screen;
        }

        static DynamicScreen DynamicScreenPrefab()
        {
            var prefab = EngineLoop.NewAsset("DynamicScreen");
            var screen = prefab.AddComponent<DynamicScreen>();
            var morphing = Child<SkinnedMeshRenderer>(prefab, "MorphingScreen");
            var calibrated = Child<MeshRenderer>(prefab, "CalibratedScreen");
            Set(screen, "skinnedMeshRenderer", morphing);
            Set(screen, "calibratedMeshRender", calibrated);
            Set(screen, "transitionDuration", 1f);
            Set(screen, "imaxBlendShapeIndex", 0);
            Set(screen, "flatBlendShapeIndex", 1);
            Set(screen, "imaxParams", new DynamicScreen.Params { imaxWeight = 100f, flatWeight = 0f });
            Set(screen, "flatParams", new DynamicScreen.Params { imaxWeight = 0f, flatWeight = 100f });
            Set(screen, "stadiumParams", new DynamicScreen.Params { imaxWeight = 0f, flatWeight = 0f });
            Set(screen, "shaderFadeColorName", "_Color");
            var applyToMesh = prefab.AddComponent<ApplyToMesh>();
            Set(applyToMesh, "_mesh", calibrated);
            Set(screen, "applyToMesh", applyToMesh);
            Set(screen, "ScreenTriggerPin", Child<Transform>(morphing.gameObject, "ScreenTriggerPin"));
            Set(screen, "VideoUIPin", Child<Transform>(morphing.gameObject, "VideoUIPin"));
            var frame = prefab.AddComponent<FullscreenScreenFrame>();
            frame.screenFrame = new FullscreenScreenFrame.ScreenFrame
            {
                rect = new Rect(-8f, -4.5f, 16f, 9f),
                screenTransform = morphing.transform
            };
            return screen;
        }

        /// <summary>The video controls that follow the screen (the screens fire VideoUISetParentSignal with their pin).</summary>
        static GameObject VideoUIPrefab()
        {
            var prefab = EngineLoop.NewAsset("VideoUI");
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<Canvas>();

            var fullscreen = Child<Image>(prefab, "FullScreenToggle");
            fullscreen.gameObject.AddComponent<Button>();
            var fullscreenToggle = fullscreen.gameObject.AddComponent<FullScreenToggle>();
            Set(fullscreenToggle, "enableFullScreen", new Sprite { name = "EnableFullScreen" });
            Set(fullscreenToggle, "disableFullScreen", new Sprite { name = "DisableFullScreen" });

            var gyro = Child<Image>(prefab, "GyroLockingToggle");
            gyro.gameObject.AddComponent<Button>();
            var gyroToggle = gyro.gameObject.AddComponent<GyroLockingToggle>();
            Set(gyroToggle, "enableGyroImage", new Sprite { name = "GyroLocked" });
            Set(gyroToggle, "disableGyroImage", new Sprite { name = "GyroFree" });

            var audio = Child<AudioSwitchController>(prefab, "AudioSwitch");
            var audioContainer = Child<RectTransform>(audio.gameObject, "Feeds");
            Set(audio, "audioSwitchUIContainer", audioContainer.gameObject);
            Set(audio, "infoUIHolder", Child<RectTransform>(audio.gameObject, "Info").gameObject);
            Set(audio, "feeds", new[] { FeedZone(audioContainer.gameObject, "Feed0"), FeedZone(audioContainer.gameObject, "Feed1") });

            var buffering = Child<ScreenBufferingUI>(prefab, "Buffering");
            var loading = Child<Image>(buffering.gameObject, "LoadingSymbol").gameObject;
            loading.SetActive(false);
            Set(buffering, "loadingSymbol", loading);

            var cdiButton = Child<Image>(prefab, "CDIButton");
            cdiButton.gameObject.AddComponent<Button>();
            var cdiButtonToggle = cdiButton.gameObject.AddComponent<CDIButtonToggle>();
            Set(cdiButtonToggle, "showSprite", new Sprite { name = "ShowCDI" });
            Set(cdiButtonToggle, "hideSprite", new Sprite { name = "HideCDI" });
            Set(cdiButtonToggle, "cdiToggleGroup", cdiButton.gameObject.AddComponent<CanvasGroup>());

            var cdiToggle = Child<CDIToggle>(prefab, "CDIToggle");
            Set(cdiToggle, "toggle", cdiToggle.gameObject.AddComponent<Toggle>());
            Set(cdiToggle, "animator", cdiToggle.gameObject.AddComponent<Animator>());
            return prefab;
        }

        static FeedZone FeedZone(GameObject parent, string name)
        {
            var feed = Child<FeedZone>(parent, name);
            Set(feed, "feedText", Child<Text>(feed.gameObject, "Title"));
            Set(feed, "audioFeedImage", Child<Image>(feed.gameObject, "Icon"));
            Set(feed, "audioFeedOutlineImage", Child<Image>(feed.gameObject, "Outline").gameObject);
            Set(feed, "feedButton", feed.gameObject.AddComponent<Button>());
            return feed;
        }

        /// <summary>Two furniture pins (a single and a double seat), each with its seat.</summary>
        static SeatingArrangement SeatingArrangement(GameObject parent)
        {
            var arrangement = Child<ResetableTransform>(parent, "Arrangement").gameObject.AddComponent<SeatingArrangement>();
            var single = FurniturePin(arrangement.gameObject, "SinglePin", Furniture.Type.Single, new Vector3(0f, 0f, 0f));
            var couch = FurniturePin(arrangement.gameObject, "DoublePin", Furniture.Type.Double, new Vector3(2f, 0f, 0f));
            Set(arrangement, "singlePlayerSeat", single.GetComponentInChildren<Seat>());
            Set(arrangement, "seats", new[] { single.GetComponentInChildren<Seat>(), couch.GetComponentInChildren<Seat>() });
            Set(arrangement, "furnitures", new[] { single, couch });
            return arrangement;
        }

        static Furniture FurniturePin(GameObject parent, string name, Furniture.Type type, Vector3 position)
        {
            var pin = Child<ResetableTransform>(parent, name).gameObject.AddComponent<Furniture>();
            pin.transform.localPosition = position;
            Set(pin, "type", type);
            var seat = Child<Seat>(pin.gameObject, "Seat");
            Set(seat, "headPin", Child<Transform>(seat.gameObject, "HeadPin"));
            return pin;
        }

        static POVButtonUI PovButtonPrefab()
        {
            var prefab = EngineLoop.NewAsset("POVButton");
            prefab.AddComponent<RectTransform>();
            var pov = prefab.AddComponent<POVButtonUI>();
            pov.button = prefab.AddComponent<Button>();
            pov.iconImage = Child<URLImage>(prefab, "Icon");
            pov.iconImage.gameObject.AddComponent<RawImage>();
            pov.playersAtPovView = Child<PlayersAtPovView>(prefab, "Players");
            foreach (var slot in new[] { "_topGUI", "_leftGUI", "_rightGUI" })
            {
                Set(pov.playersAtPovView, slot, LivatarGUIElements(pov.playersAtPovView, slot));
            }
            return pov;
        }

        /// <summary>One player slot of a POV button (a serialized object of PlayersAtPovView's own class).</summary>
        static object LivatarGUIElements(PlayersAtPovView view, string slot)
        {
            var field = typeof(PlayersAtPovView).GetField(slot, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var elements = Activator.CreateInstance(field.FieldType, true);
            var holder = Child<RectTransform>(view.gameObject, slot.Trim('_'));
            var icon = Child<PlayerIcon>(holder.gameObject, "PlayerIcon");
            var root = Child<RectTransform>(icon.gameObject, "Root").gameObject;
            Set(icon, "root", root);
            Set(icon, "defaultProfileRoot", Child<RectTransform>(root, "Default").gameObject);
            Set(icon, "defaultProfileImage", Child<Image>(root, "DefaultImage"));
            var social = Child<RectTransform>(root, "Social").gameObject;
            Set(icon, "socialProfileRoot", social);
            var picture = Child<URLImage>(social, "Picture");
            picture.gameObject.AddComponent<RawImage>();
            Set(icon, "socialProfileImage", picture);
            Set(icon, "pictureBorder", Child<Image>(root, "Border"));
            Set(elements, "playerIcon", icon);
            Set(elements, "playerName", Child<Text>(holder.gameObject, "Name"));
            return elements;
        }

        static FullscreenUI FullscreenUIPrefab()
        {
            var prefab = EngineLoop.NewAsset("FullscreenUI");
            prefab.AddComponent<RectTransform>();
            var ui = prefab.AddComponent<FullscreenUI>();
            Set(ui, "animator", prefab.AddComponent<Animator>());
            Set(ui, "channelText", Child<Text>(prefab, "Channel"));
            Set(ui, "programmingText", Child<Text>(prefab, "Programming"));
            var notificationRoot = Child<RectTransform>(prefab, "Notification").gameObject;
            Set(ui, "notificationRoot", notificationRoot);
            Set(ui, "notificationView", NotificationView(notificationRoot));
            return ui;
        }

        /// <summary>A dialog with a title, a body and accept / reject buttons, shown by activating its root.</summary>
        static SimpleNotificationView NotificationView(GameObject holder)
        {
            var view = holder.AddComponent<SimpleNotificationView>();
            var root = Child<RectTransform>(holder, "Dialog").gameObject;
            Set(view, "uiRoot", root);
            Set(view, "_title", Child<Text>(root, "Title"));
            Set(view, "_body", Child<Text>(root, "Body"));
            Set(view, "_acceptButton", NotificationButton(root, "Accept"));
            Set(view, "_rejectButton", NotificationButton(root, "Reject"));
            return view;
        }

        static SimpleNotificationView.NotificationButton NotificationButton(GameObject parent, string name)
        {
            var button = Child<Button>(parent, name);
            return new SimpleNotificationView.NotificationButton { _uguiButton = button, text = Child<Text>(button.gameObject, "Text") };
        }
    }
}
