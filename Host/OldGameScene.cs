/*
 * The POV player of the older game scene "Suite" (the scene NetworkedSceneManager loads when a game
 * card of the lobby enters a game), added to the scene's other objects (Host/OldVersionScenes.cs):
 * the texture kept across scenes (TextureIdHack, which the native player reads in its Awake, so it
 * comes first), the scene's context (TouchLook and the crosshair take the ProjectContext's screen
 * state and headset), the camera root with its camera, touch look, mouse look, spectator camera and
 * crosshair, the camera darkener, the PubNub subscriber, the stadium MoviePlayer with its audio
 * source, the screens the POVs name by mesh type (each with its fader), the POVManager with the
 * pin prefab (a POVButtonUI on a VRButton), the DVRController on the DVR table menu (the Cardboard
 * flat-screen menu is the prefab "Prefabs/UI/DVR/DVRScreenMenu") and the video state dialog.
 */
using System;
using System.Collections;
using System.Reflection;
using SolveTor;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        public const string DVRScreenMenuPath = "Prefabs/UI/DVR/DVRScreenMenu";

        /// <summary>The rig SuiteLoader falls back to for a POV whose assets name no suite (e.g. the tennis POV).</summary>
        const string EmptySuiteRigPath = "Suite_Rigs/empty";

        /// <summary>Adds the POV player to scene "Suite": the video texture before the scene's objects, the rest after them.</summary>
        static void RegisterOldGameScene()
        {
            EngineLoop.Assets[DVRScreenMenuPath] = DVRScreenMenuPrefab();
            EngineLoop.Assets[EmptySuiteRigPath] = EmptySuiteRig();
            Action suite;
            EngineLoop.Scenes.TryGetValue(SuiteScene, out suite);
            EngineLoop.Scenes[SuiteScene] = () =>
            {
                SuiteVideoTexture();
                if (suite != null) suite();
                SuitePovPart();
            };
        }

        static void SuiteVideoTexture()
        {
            Set(new GameObject("TextureIdHack").AddComponent<TextureIdHack>(), "texture", new Texture2D(1, 1));
        }

        static void SuitePovPart()
        {
            new GameObject("SceneContext").AddComponent<SceneContext>();

            // The camera root: the camera looks around by touch (magic window) or mouse (desktop).
            var cameraRoot = new GameObject("CameraRoot");
            var camera = Child<Camera>(cameraRoot, "Main Camera");
            camera.gameObject.tag = "MainCamera";
            var touchLook = cameraRoot.AddComponent<TouchLook>();
            Set(touchLook, "cameraTarget", cameraRoot.transform);
            Set(touchLook, "cameraTargetZoom", camera);
            cameraRoot.AddComponent<MouseLook>();
            cameraRoot.AddComponent<SpectatorCameraController>();
            var crosshair = Child<Canvas>(camera.gameObject, "Crosshair").gameObject.AddComponent<TaldeVik.Crosshair.Crosshair>();
            Set(crosshair, "image", Child<Image>(crosshair.gameObject, "Image"));
            Set(crosshair, "outline", Child<Image>(crosshair.gameObject, "Outline"));

            var darkener = PovInactive("CameraDarkener");
            darkener.transform.SetParent(camera.transform, false);
            var cameraDarkener = darkener.AddComponent<DarkenerEffect>();
            Set(cameraDarkener, "id", DarkenerEffect.CameraID);
            Set(cameraDarkener, "darkenerCanvasGroups", new[] { darkener.AddComponent<CanvasGroup>() });
            Set(cameraDarkener, "darkenedRenderers", new Renderer[0]);
            darkener.SetActive(true);

            new GameObject("PubNubManager").AddComponent<PubNubManager>();

            var player = UnityEngine.Object.FindObjectOfType<MoviePlayer>() ?? StadiumMoviePlayer();
            KeepAudioClips(player);

            // The screens the POVs name by mesh type, under the screen transform the POV places.
            var screenRoot = new GameObject("Screen");
            var screenDataType = typeof(POVManager).GetNestedType("ScreenData", BindingFlags.NonPublic);
            var screens = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(screenDataType));
            foreach (var meshType in new[] { GamePOVScreen.MeshType.HemiSphere, GamePOVScreen.MeshType.Sphere, GamePOVScreen.MeshType.Flat })
            {
                var screen = PovInactive("Screen" + meshType);
                screen.transform.SetParent(screenRoot.transform, false);
                screen.AddComponent<MeshFilter>().mesh = new Mesh();
                screen.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(1, 1);
                var fader = screen.AddComponent<DarkenerEffect>();
                Set(fader, "id", "screen-" + meshType);
                Set(fader, "darkenerCanvasGroups", new CanvasGroup[0]);
                Set(fader, "darkenedRenderers", new Renderer[] { screen.GetComponent<MeshRenderer>() });
                var data = Activator.CreateInstance(screenDataType);
                Set(data, "meshType", meshType);
                Set(data, "targetObject", screen);
                Set(data, "fader", fader);
                screens.Add(data);
            }

            var povs = PovInactive("POVManager");
            var manager = povs.AddComponent<POVManager>();
            Set(manager, "screenDataList", screens);
            Set(manager, "cameraDarkener", cameraDarkener);
            Set(manager, "povButtonPrefab", POVPinPrefab("POVPin"));
            Set(manager, "povSchematicButtonPrefab", POVPinPrefab("POVSchematicPin"));
            Set(manager, "stadiumMoviePlayer", player);
            Set(manager, "screenTransform", screenRoot.transform);
            Set(manager, "cameraRoot", cameraRoot.transform);
            Set(manager, "pipeEndIcon", PovChild(povs, "PipeEndIcon"));
            Set(manager, "playerCrosshair", crosshair);
            Set(manager, "touchLookController", touchLook);
            SuiteDebugToolsObjects(cameraRoot.transform, manager);
            povs.SetActive(true);

            var tableMenu = UnityEngine.Object.FindObjectOfType<DVRTableMenu>() ?? DVRTableMenuObject();
            Set(new GameObject("DVRController").AddComponent<DVRController>(), "TableMenu", tableMenu);

            VideoStateDialogObject(player);
        }

        /// <summary>The stadium video player and the audio source that follows it; it runs the game's events while it plays.</summary>
        static MoviePlayer StadiumMoviePlayer()
        {
            var go = PovInactive("StadiumMoviePlayer");
            var player = go.AddComponent<MoviePlayer>();
            Set(player, "movieAudioSources", new[] { go.AddComponent<AudioSource>() });
            Set(player, "enableEventUpdates", true);
            go.SetActive(true);
            return player;
        }

        /// <summary>The player's audio sources hold their (blank) clip, as in the scene file: seeking wraps by its length.</summary>
        static void KeepAudioClips(MoviePlayer player)
        {
            var sources = (AudioSource[])typeof(MoviePlayer).GetField("movieAudioSources", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
            foreach (var source in sources ?? new AudioSource[0])
            {
                if (source.clip != null) continue;
                var clip = new AudioClip { name = "StadiumAmbience" };
                Set(clip, "m_Length", 600f);
                source.clip = clip;
            }
        }

        static GameObject POVPinPrefab(string name)
        {
            var prefab = EngineLoop.NewAsset(name);
            var pin = Child<POVButtonUI>(prefab, "POVButton");
            var vrButton = pin.gameObject.AddComponent<VRButton>();
            var sprite = pin.gameObject.AddComponent<VRButtonSprite>();
            sprite.upState = new VRButtonSprite.ButtonStateParams { activatedObjects = new GameObject[0] };
            sprite.downState = new VRButtonSprite.ButtonStateParams { activatedObjects = new GameObject[0] };
            sprite.selectedState = new VRButtonSprite.ButtonStateParams { activatedObjects = new GameObject[0] };
            sprite.lockedState = new VRButtonSprite.ButtonStateParams { activatedObjects = new GameObject[0] };
            pin.vrButton = vrButton;
            pin.button = pin.gameObject.AddComponent<Button>();
            pin.backgroundCollider = pin.gameObject.AddComponent<BoxCollider>();
            return prefab;
        }

        static DVRTableMenu DVRTableMenuObject()
        {
            var menu = new GameObject("DVRTableMenu").AddComponent<DVRTableMenu>();
            Set(menu, "liveButton", GazeButton(menu.gameObject, "Live"));
            Set(menu, "rewindButton", GazeButton(menu.gameObject, "Rewind"));
            Set(menu, "forwardButton", GazeButton(menu.gameObject, "Forward"));
            return menu;
        }

        static GameObject EmptySuiteRig()
        {
            var rig = EngineLoop.NewAsset("empty");
            var view = rig.AddComponent<POVStadiumView>();
            view.suitePin = Child<Transform>(rig, "SuitePin");
            view.fixedObjectsPin = Child<Transform>(rig, "FixedObjectsPin");
            view.uiPins = new POVStadiumView.UIPin[0];
            return rig;
        }

        static GameObject DVRScreenMenuPrefab()
        {
            var prefab = EngineLoop.NewAsset("DVRScreenMenu");
            var menu = prefab.AddComponent<DVRScreenMenu>();
            Set(menu, "liveButton", Child<Button>(prefab, "Live"));
            Set(menu, "rewindButton", Child<Button>(prefab, "Rewind"));
            Set(menu, "forwardButton", Child<Button>(prefab, "Forward"));
            return prefab;
        }

        static void VideoStateDialogObject(MoviePlayer player)
        {
            var go = PovInactive("VideoStateDialog");
            var dialog = go.AddComponent<VideoStateDialog>();
            Set(dialog, "moviePlayer", player);
            Set(dialog, "dialogCanvas", go.AddComponent<CanvasGroup>());
            Set(dialog, "titleTextBox", Child<Text>(go, "Title"));
            Set(dialog, "descTextBox", Child<Text>(go, "Description"));
            var dismiss = new GameObject("Dismiss");
            dismiss.transform.SetParent(go.transform, false);
            Set(dialog, "dismissObject", dismiss);
            Set(dialog, "dismissButton", GazeButton(dismiss, "DismissButton"));
            var messagesField = typeof(VideoStateDialog).GetField("messages", BindingFlags.Instance | BindingFlags.NonPublic);
            var messages = Activator.CreateInstance(messagesField.FieldType);
            var messageType = typeof(VideoStateDialog).GetNestedType("Message", BindingFlags.NonPublic);
            foreach (var entry in new[]
            {
                new[] { "gameIsFinished", "Game over", "This game has finished." },
                new[] { "noConnection", "No connection", "Check your internet connection." },
                new[] { "wifiUnavailable", "Mobile data", "Streaming uses mobile data. Wi-Fi is recommended." },
                new[] { "videoError", "Video unavailable", "This video can't be played right now." },
                new[] { "videoMaxBuffering", "Slow connection", "The video is taking long to load." }
            })
            {
                var message = Activator.CreateInstance(messageType);
                Set(message, "title", entry[1]);
                Set(message, "description", entry[2]);
                Set(messages, entry[0], message);
            }
            messagesField.SetValue(dialog, messages);
            go.SetActive(true);
        }

        static GameObject PovInactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>A gaze button on its collider (the crosshair finds buttons by their colliders).</summary>
        static VRButton GazeButton(GameObject parent, string name)
        {
            return Child<BoxCollider>(parent, name).gameObject.AddComponent<VRButton>();
        }

        static GameObject PovChild(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
